// Stand-in for Acr.UserDialogs (not served here): the loading and progress dialogs the app opens.
// Plain: each dialog prints when it opens, when its percentage changes while open and when it closes.
using System;

namespace Acr.UserDialogs
{
    public interface IProgressDialog : IDisposable
    {
        int PercentComplete { get; set; }
    }

    public interface IUserDialogs
    {
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true);
        IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; private set; } = new PrintedDialogs();

        public static void Init(object activity) => Instance = new PrintedDialogs();

        class PrintedDialogs : IUserDialogs
        {
            /// <summary>
            /// onCancel, cancelText and show are ignored, so no cancel button is offered and show
            /// false still prints the title. The library waits for Show() in that case.
            /// </summary>
            public IProgressDialog Loading(string title, Action onCancel, string cancelText, bool show) => new PrintedDialog("loading", title);
            public IProgressDialog Progress(string title, Action onCancel, string cancelText, bool show) => new PrintedDialog("progress", title);
        }

        class PrintedDialog : IProgressDialog
        {
            readonly string kind;
            int percent;
            bool closed;

            public PrintedDialog(string kind, string title)
            {
                this.kind = kind;
                Console.WriteLine($"[{kind}] {title}");
            }

            public int PercentComplete
            {
                get => percent;
                set { percent = value; if (!closed) Console.WriteLine($"[{kind}] {value}%"); }
            }

            public void Dispose()
            {
                closed = true;
                Console.WriteLine($"[{kind}] done");
            }
        }
    }
}
