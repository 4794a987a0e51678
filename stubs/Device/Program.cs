// Stand-in for the Android device: starts the activity marked MainLauncher as Android does, and gives the app's screen as text on stdin/stdout.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace DeviceLauncher
{
    /// <summary>
    /// Only Clicked is raised here. A real touch on an Android button also raises Pressed and
    /// Released around it, so handlers of those two events never run in this stub.
    /// </summary>
    public static class Launcher
    {
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300);
        static readonly MainLoop Loop = MainLoop.Main;
        static Application app;
        static bool closed;

        /// <summary>
        /// The first argument is the intent's "launchmode" extra. Commands come one a line on stdin.
        /// </summary>
        public static int Main(string[] args)
        {
            // Android gives each app its files folder, the personal folder, before it starts; .NET
            // names one ($HOME/Documents) but leaves it to be made.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
            Context.ActivityStartRequested += intent => Loop.Post(() => Create(intent));
            var intent = new Intent(null, FindMainLauncher());
            if (args.Length > 0)
            {
                intent.PutExtra("launchmode", args[0]);
            }
            Loop.Post(() => Create(intent));
            Loop.WaitForIdle(Quiet);
            if (app == null)
            {
                Console.WriteLine("[device] the app loaded no application");
                return 1;
            }
            string input;
            while (!closed && (input = Console.ReadLine()) != null)
            {
                var line = input.Trim();
                if (line == "quit")
                {
                    break;
                }
                if (line.Length > 0)
                {
                    Console.WriteLine("> " + line);
                    Loop.Post(() => Run(line));
                    Loop.WaitForIdle(Quiet);
                }
            }
            Loop.Post(app.SendSleep);
            Loop.WaitForIdle(Quiet);
            return 0;
        }

        /// <summary>
        /// The activity marked MainLauncher in the assemblies built against Android, as the app's manifest names it.
        /// </summary>
        static Type FindMainLauncher()
        {
            var android = typeof(Activity).Assembly.GetName().Name;
            return Directory.GetFiles(AppContext.BaseDirectory, "*.dll")
                .Select(file => Assembly.Load(AssemblyName.GetAssemblyName(file)))
                .Where(assembly => assembly.GetReferencedAssemblies().Any(r => r.Name == android))
                .SelectMany(assembly => assembly.GetTypes())
                .Single(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        }

        static void Create(Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.PerformCreate(null);
            if (activity is FormsAppCompatActivity forms && forms.LoadedApplication != null)
            {
                app = forms.LoadedApplication;
                Application.Current = app;
                app.SendStart();
            }
        }

        static void Run(string line)
        {
            var parts = line.Split(' ', 2);
            var argument = parts.Length > 1 ? parts[1].Trim() : "";
            if (Screen.TopPage == null)
            {
                Console.WriteLine("[device] the app shows no page");
                return;
            }
            switch (parts[0])
            {
                case "show":
                    Show();
                    break;
                case "tap":
                    Tap(argument);
                    break;
                case "set":
                    var setParts = argument.Split(' ', 2);
                    Set(setParts[0], setParts.Length > 1 ? setParts[1] : "");
                    break;
                case "back":
                    Back();
                    break;
                case "menu":
                    Menu();
                    break;
                default:
                    Console.WriteLine($"[device] unknown command: {line}");
                    break;
            }
        }

        static void Show()
        {
            var page = Screen.TopPage;
            Console.WriteLine($"Page {page.GetType().Name} \"{page.Title}\"");
            foreach (var element in VisibleElements(page))
            {
                var name = element.StyleId ?? element.AutomationId;
                var text = TextOf(element);
                if (name == null && text == null)
                {
                    continue;
                }
                var description = element.GetType().Name + (name != null ? " " + name : "") + (text != null ? $" \"{text}\"" : "");
                if (element is InputView input && string.IsNullOrEmpty(input.Text) && !string.IsNullOrEmpty(PlaceholderOf(input)))
                {
                    description += $" placeholder \"{PlaceholderOf(input)}\"";
                }
                if (element is Picker picker)
                {
                    description += $" [{string.Join(" | ", picker.Items)}]";
                }
                if (element is VisualElement visual && !visual.IsEnabled)
                {
                    description += " disabled";
                }
                Console.WriteLine(description);
            }
            foreach (var dialog in Dialogs.Open)
            {
                dialog.Print();
            }
        }

        /// <summary>
        /// The page's elements in tree order, leaving out hidden and fully transparent ones with all they hold.
        /// </summary>
        static IEnumerable<Element> VisibleElements(Element parent)
        {
            foreach (var child in parent.LogicalChildren)
            {
                if (child is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0))
                {
                    continue;
                }
                yield return child;
                foreach (var descendant in VisibleElements(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// What the element shows as text, on one line; null when it shows none.
        /// </summary>
        static string TextOf(Element element)
        {
            string text;
            switch (element)
            {
                case Label label:
                    text = label.FormattedText?.ToString() ?? label.Text;
                    break;
                case Button button:
                    text = button.Text;
                    break;
                case Entry entry when entry.IsPassword:
                    return new string('*', entry.Text?.Length ?? 0);
                case InputView input:
                    return input.Text ?? "";
                case Picker picker:
                    return picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : picker.Title ?? "";
                case DatePicker date:
                    return date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case TimePicker time:
                    return time.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture);
                case Switch toggle:
                    return toggle.IsToggled ? "true" : "false";
                case WebView web:
                    text = web.Source is HtmlWebViewSource html ? Regex.Replace(html.Html ?? "", "<[^>]*>", " ") : (web.Source as UrlWebViewSource)?.Url;
                    break;
                default:
                    return null;
            }
            return string.IsNullOrWhiteSpace(text) ? null : Regex.Replace(text, @"\s+", " ").Trim();
        }

        static string PlaceholderOf(InputView input) => (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder ?? (input as SearchBar)?.Placeholder;

        /// <summary>
        /// The visible element named x (x:Name, StyleId or AutomationId), else the first showing the
        /// text x, else the first whose text holds x (texts of several lines show on one).
        /// </summary>
        static Element Find(Page page, string x)
        {
            var elements = VisibleElements(page).ToList();
            var named = NameScope.GetNameScope(page)?.FindByName(x);
            return elements.FirstOrDefault(e => e == named || e.StyleId == x || e.AutomationId == x)
                ?? elements.FirstOrDefault(e => TextOf(e) == x)
                ?? elements.FirstOrDefault(e => TextOf(e)?.Contains(x) == true)
                ?? elements.FirstOrDefault(e => e is InputView input && PlaceholderOf(input) == x);
        }

        /// <summary>
        /// An open dialog takes its button; otherwise the touch goes to the element and up to the
        /// first that handles it: a button clicks, a view with a tap gesture fires it.
        /// </summary>
        static void Tap(string x)
        {
            var dialog = Dialogs.Open.LastOrDefault(d => d.Buttons.Contains(x));
            if (dialog != null)
            {
                dialog.Answer(x);
                return;
            }
            if (Dialogs.Open.Count > 0)
            {
                Console.WriteLine($"[device] a dialog is open and has no button \"{x}\"");
                return;
            }
            var element = Find(Screen.TopPage, x);
            if (element == null)
            {
                Console.WriteLine($"[device] nothing on screen is named or shows \"{x}\"");
                return;
            }
            for (var view = element as View; view != null; view = view.Parent as View)
            {
                if (!view.IsEnabled)
                {
                    Console.WriteLine($"[device] \"{x}\" is disabled");
                    return;
                }
                if (view is Button button)
                {
                    ((IButtonController)button).SendClicked();
                    return;
                }
                var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (taps.Count > 0)
                {
                    // Every tap recognizer on the view fires here, whatever its
                    // NumberOfTapsRequired. On Android one real touch fires only the recognizers
                    // that need a single tap.
                    taps.ForEach(tap => tap.SendTapped(view));
                    return;
                }
            }
            Console.WriteLine($"[device] tapping \"{x}\" does nothing");
        }

        static void Set(string x, string value)
        {
            var element = Find(Screen.TopPage, x);
            try
            {
                switch (element)
                {
                    case InputView input:
                        // The whole text is assigned at once, so TextChanged fires once and
                        // Focused, Unfocused and Completed never fire. Typing on a device changes
                        // the text key by key and raises these events.
                        input.Text = value;
                        break;
                    case Picker picker when picker.Items.Contains(value):
                        picker.SelectedIndex = picker.Items.IndexOf(value);
                        break;
                    case DatePicker date:
                        date.Date = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                        break;
                    case TimePicker time:
                        time.Time = TimeSpan.ParseExact(value, @"hh\:mm", CultureInfo.InvariantCulture);
                        break;
                    case Switch toggle:
                        toggle.IsToggled = bool.Parse(value);
                        break;
                    default:
                        Console.WriteLine($"[device] no field \"{x}\" takes \"{value}\"");
                        break;
                }
            }
            catch (FormatException)
            {
                Console.WriteLine($"[device] \"{value}\" is no value for {element.GetType().Name} {x}");
            }
        }

        /// <summary>
        /// As Android's back button: a dialog is cancelled, an open menu closes, else the top page
        /// is asked; a page that does not handle it lets the app close.
        /// </summary>
        static void Back()
        {
            var dialog = Dialogs.Open.LastOrDefault();
            if (dialog != null)
            {
                dialog.Answer(null);
                return;
            }
            var flyout = Screen.VisiblePages().OfType<FlyoutPage>().LastOrDefault(f => f.IsPresented);
            if (flyout != null)
            {
                flyout.IsPresented = false;
                return;
            }
            if (!Screen.VisiblePages().First().SendBackButtonPressed())
            {
                Console.WriteLine("[device] back closes the app");
                closed = true;
            }
        }

        static void Menu()
        {
            var flyout = Screen.VisiblePages().OfType<FlyoutPage>().LastOrDefault();
            if (flyout == null)
            {
                Console.WriteLine("[device] this screen has no menu");
                return;
            }
            flyout.IsPresented = true;
        }
    }
}
