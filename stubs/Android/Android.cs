// Stand-in for the Android API (Mono.Android): the activity, intent, bundle, resources and build members the app's Android part calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Build
    {
        public static string Manufacturer => "Linux";
        public static string Model => "headless";

        public static class VERSION
        {
            public static string Release => Environment.OSVersion.Version.ToString();
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        /// <summary>
        /// The system (here the device launcher) starts the activity an intent names.
        /// </summary>
        public static event Action<Intent> ActivityStartRequested;

        public Res.Resources Resources => new Res.Resources(GetType().Assembly);

        public virtual void StartActivity(Intent intent)
        {
            ActivityStartRequested?.Invoke(intent);
        }
    }

    public class Intent
    {
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent()
        {
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Type Component { get; }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value : null;
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        readonly Assembly app;

        public Resources(Assembly app)
        {
            this.app = app;
        }

        /// <summary>
        /// Serves Resources/raw/NAME.* beside the app's assembly, NAME being the Resource.Raw field
        /// that holds the id, as the app's package would ship it.
        /// </summary>
        public Stream OpenRawResource(int id)
        {
            var name = app.GetTypes()
                .Where(t => t.Name == "Raw" && t.DeclaringType?.Name == "Resource")
                .SelectMany(t => t.GetFields())
                .FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id)?.Name;
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", "raw");
            var file = name == null || !Directory.Exists(folder) ? null : Directory.GetFiles(folder, name + ".*").FirstOrDefault();
            if (file == null)
            {
                throw new NotFoundException($"Resource ID #0x{id:x}");
            }
            return File.OpenRead(file);
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.OS;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Views.SoftInput WindowSoftInputMode { get; set; }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }

        /// <summary>
        /// The system's entry to the activity's creation, as Android's performCreate.
        /// </summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }
}

namespace Android.Views
{
    [Flags]
    public enum SoftInput
    {
        AdjustResize = 16
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// Android maps the ids of referenced libraries into the app's here; the app has no libraries with resources.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
