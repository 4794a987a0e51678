// Stand-in for the Xamarin.Forms Android platform (Xamarin.Forms.Platform.Android): a headless one with a main loop, platform services, dialogs and page lifecycle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The UI thread: runs posted work one at a time, with itself as the SynchronizationContext so
    /// awaits come back to it. When its queue runs empty it raises Idle once, as Android lays out
    /// and draws after the queued messages.
    /// </summary>
    public sealed class MainLoop : SynchronizationContext
    {
        public static MainLoop Main { get; } = new MainLoop();

        readonly Queue<Action> queue = new Queue<Action>();
        readonly Thread thread;
        bool busy;
        bool idleDone = true;
        DateTime lastWork = DateTime.UtcNow;

        public event Action Idle;

        MainLoop()
        {
            thread = new Thread(Run) { Name = "main", IsBackground = true };
            thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == thread;

        public void Post(Action action)
        {
            lock (queue)
            {
                queue.Enqueue(action);
                Monitor.Pulse(queue);
            }
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Blocks the calling thread until the loop has had no work for the quiet time.
        /// </summary>
        public void WaitForIdle(TimeSpan quiet)
        {
            while (true)
            {
                lock (queue)
                {
                    if (queue.Count == 0 && !busy && idleDone && DateTime.UtcNow - lastWork >= quiet)
                    {
                        return;
                    }
                }
                Thread.Sleep(20);
            }
        }

        void Run()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action next;
                lock (queue)
                {
                    while (queue.Count == 0 && idleDone)
                    {
                        Monitor.Wait(queue);
                    }
                    next = queue.Count > 0 ? queue.Dequeue() : null;
                    idleDone = next == null;
                    busy = true;
                }
                // An exception here ends the process, as an unhandled one crashes an Android app.
                if (next != null)
                {
                    next();
                }
                else
                {
                    Idle?.Invoke();
                }
                lock (queue)
                {
                    busy = false;
                    lastWork = DateTime.UtcNow;
                }
            }
        }
    }

    class PlatformServices : IPlatformServices
    {
        readonly MainLoop loop = MainLoop.Main;

        public bool IsInvokeRequired => !loop.IsMainThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => loop.Post(action);

        public Ticker CreateTicker() => new LoopTicker(loop);

        public System.Reflection.Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        /// <summary>
        /// Android's sizes in scaled pixels.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Images are loaded by renderers, and a headless screen has none.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("no image loading without a screen");

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on this platform");

        public void OpenUriAction(Uri uri) => Console.WriteLine($"[link] {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Delay(interval).ContinueWith(_ => loop.Post(() =>
            {
                if (callback())
                {
                    StartTimer(interval, callback);
                }
            }));
        }

        public void QuitApplication()
        {
            Console.WriteLine("[quit] Android's Forms platform does not quit the app");
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
    }

    /// <summary>
    /// Ticks animations every 16 ms on the main loop while any runs.
    /// </summary>
    class LoopTicker : Ticker
    {
        readonly MainLoop loop;
        Timer timer;

        public LoopTicker(MainLoop loop)
        {
            this.loop = loop;
        }

        protected override void EnableTimer() => timer = new Timer(_ => loop.Post(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// The open alerts and action sheets, last opened last. Each waits for one of its buttons.
    /// </summary>
    public static class Dialogs
    {
        static readonly List<Dialog> open = new List<Dialog>();

        public static IReadOnlyList<Dialog> Open => open;

        public class Dialog
        {
            internal Action<string> Answered;

            public string Kind { get; internal set; }
            public string Title { get; internal set; }
            public string Message { get; internal set; }
            public string[] Buttons { get; internal set; }

            /// <summary>
            /// A button's text, or null when the dialog is cancelled (Android's back button).
            /// </summary>
            public void Answer(string button)
            {
                open.Remove(this);
                Answered(button);
            }

            public void Print()
            {
                if (!string.IsNullOrEmpty(Title))
                {
                    Console.WriteLine($"[{Kind}] {Title}");
                }
                if (!string.IsNullOrEmpty(Message))
                {
                    Console.WriteLine($"[{Kind}] {Message}");
                }
                Console.WriteLine($"[{Kind}] buttons: {string.Join(" | ", Buttons)}");
            }
        }

        internal static void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(open, Page.AlertSignalName, (page, args) => Show(new Dialog
            {
                Kind = "alert",
                Title = args.Title,
                Message = args.Message,
                Buttons = new[] { args.Accept, args.Cancel }.Where(b => b != null).ToArray(),
                Answered = button => args.SetResult(button != null && button == args.Accept)
            }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(open, Page.ActionSheetSignalName, (page, args) => Show(new Dialog
            {
                Kind = "sheet",
                Title = args.Title,
                Buttons = args.Buttons.Concat(new[] { args.Destruction, args.Cancel }).Where(b => b != null).ToArray(),
                Answered = args.SetResult
            }));
        }

        static void Show(Dialog dialog)
        {
            open.Add(dialog);
            dialog.Print();
        }
    }

    /// <summary>
    /// What the screen shows: the pages on it, and their lifecycle as Android's renderers drive it.
    /// </summary>
    public static class Screen
    {
        static List<Page> shown = new List<Page>();

        /// <summary>
        /// The pages on screen from the root to the top: the top modal page (else the main page),
        /// then each container's current page; a flyout's menu page comes last while presented.
        /// </summary>
        public static List<Page> VisiblePages()
        {
            var pages = new List<Page>();
            var app = Application.Current;
            if (app?.MainPage != null)
            {
                var modal = app.NavigationProxy.ModalStack;
                Add(pages, modal.Count > 0 ? modal[modal.Count - 1] : app.MainPage);
            }
            return pages;
        }

        public static Page TopPage => VisiblePages().LastOrDefault();

        static void Add(List<Page> pages, Page page)
        {
            if (page == null)
            {
                return;
            }
            pages.Add(page);
            if (page is FlyoutPage flyout)
            {
                Add(pages, flyout.Detail);
                if (flyout.IsPresented)
                {
                    Add(pages, flyout.Flyout);
                }
            }
            else if (page is IPageContainer<Page> container)
            {
                Add(pages, container.CurrentPage);
            }
        }

        /// <summary>
        /// Pages that left the screen disappear, pages that came on it appear.
        /// </summary>
        internal static void Render()
        {
            var now = VisiblePages();
            var gone = shown.Where(p => !now.Contains(p)).Reverse().ToList();
            var come = now.Where(p => !shown.Contains(p)).ToList();
            shown = now;
            foreach (var page in gone)
            {
                ((IPageController)page).SendDisappearing();
            }
            foreach (var page in come)
            {
                page.IsPlatformEnabled = true;
                ((IPageController)page).SendAppearing();
            }
        }
    }

    public class FormsAppCompatActivity : Activity
    {
        public static int ToolbarResource { get; set; }
        public static int TabLayoutResource { get; set; }

        /// <summary>
        /// The application this activity shows, for the system to start and put to sleep.
        /// </summary>
        public Application LoadedApplication { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected void LoadApplication(Application application)
        {
            LoadedApplication = application ?? throw new ArgumentNullException(nameof(application));
        }
    }
}

namespace Xamarin.Forms
{
    using Xamarin.Forms.Platform.Android;

    public static class Forms
    {
        public static Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
            {
                return;
            }
            IsInitialized = true;
            Device.SetIdiom(TargetIdiom.Phone);
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Dialogs.Subscribe();
            MainLoop.Main.Idle += Screen.Render;
        }
    }
}
