// Stand-in for Xam.Plugins.Settings (not served here): the app's key-value preferences,
// kept as JSON in a file in the personal folder, as Android keeps its shared preferences.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Only string values are offered here. The library's ISettings also has typed overloads of
    /// GetValueOrDefault and AddOrUpdateValue, for example for int, bool and DateTime, and members
    /// such as Remove and Contains.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        void Clear(string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();

        class FileSettings : ISettings
        {
            readonly object gate = new object();

            static string PathOf(string fileName) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), (fileName ?? "settings") + ".prefs.json");

            static Dictionary<string, string> Read(string path) => File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();

            public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
            {
                lock (gate)
                    return Read(PathOf(fileName)).TryGetValue(key, out var value) ? value : defaultValue;
            }

            public bool AddOrUpdateValue(string key, string value, string fileName = null)
            {
                lock (gate)
                {
                    var path = PathOf(fileName);
                    var values = Read(path);
                    values[key] = value;
                    File.WriteAllText(path, JsonConvert.SerializeObject(values));
                    return true;
                }
            }

            public void Clear(string fileName = null)
            {
                lock (gate)
                    File.Delete(PathOf(fileName));
            }
        }
    }
}
