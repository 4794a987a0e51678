using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace IBDFighter.Tests
{
    /// <summary>Paths of the built programs the tests start, found from the repository's root.</summary>
    static class Built
    {
        public static readonly string Root = FindRoot();
        static readonly string Configuration = new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)).Parent.Name;

        public static string Dll(string project, string name) => Path.Combine(Root, "stubs", project, "bin", Configuration, "net10.0", name + ".dll");

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
                dir = dir.Parent;
            return dir.FullName;
        }

        public static string NewHome()
        {
            var home = Path.Combine(Path.GetTempPath(), "ibdfighter-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            return home;
        }

        public static Process Start(string dll, string args, Action<ProcessStartInfo> setup, StringBuilder output)
        {
            var info = new ProcessStartInfo("dotnet", $"\"{dll}\" {args}")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            setup?.Invoke(info);
            var process = new Process { StartInfo = info };
            DataReceivedEventHandler append = (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            process.OutputDataReceived += append;
            process.ErrorDataReceived += append;
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        public static void Stop(Process process)
        {
            try
            {
                if (!process.WaitForExit(10000))
                    process.Kill(true);
            }
            catch (InvalidOperationException)
            {
            }
        }
    }

    /// <summary>The backend stand-in, on a free loopback port.</summary>
    public sealed class Backend : IDisposable
    {
        readonly StringBuilder output = new StringBuilder();
        readonly Process process;
        public readonly string Url;

        public Backend(string args = "")
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port;
            process = Built.Start(Built.Dll("Backend", "Backend"), "--urls " + Url + " " + args, null, output);
            var deadline = DateTime.Now.AddSeconds(30);
            while (!Output.Contains("Now listening"))
            {
                Assert.True(DateTime.Now < deadline, "the backend did not start:\n" + Output);
                Thread.Sleep(100);
            }
        }

        public string Output { get { lock (output) return output.ToString(); } }

        /// <summary>A client that calls the backend as the user the phone is signed in as, from its account store.</summary>
        public HttpClient Client(Phone phone)
        {
            var account = JsonNode.Parse(File.ReadAllText(Path.Combine(phone.Home, "Documents", "accounts.json")))["IBD Fighter"][0];
            var client = new HttpClient();
            client.DefaultRequestHeaders.Add("X-User", (string)account["Username"]);
            client.DefaultRequestHeaders.Add("X-Secret", (string)account["Properties"]["Password"]);
            return client;
        }

        /// <summary>The json of the phone's user's rows of a table, once the backend holds count of them (home syncs on appearing).</summary>
        public JsonObject[] Rows(Phone phone, string table, int count)
        {
            using var client = Client(phone);
            for (var deadline = DateTime.Now.AddSeconds(30); ; Thread.Sleep(500))
            {
                var rows = JsonNode.Parse(client.GetStringAsync($"{Url}/v3/table-sync/exec?tableName={table}&sinceSeq=0").Result).AsArray()
                    .Select(r => JsonNode.Parse((string)r["json"]).AsObject()).ToArray();
                if (rows.Length >= count)
                    return rows;
                Assert.True(DateTime.Now < deadline, $"the backend holds {rows.Length} of {count} {table} rows");
            }
        }

        public void Dispose()
        {
            try { process.Kill(true); } catch (InvalidOperationException) { }
            Built.Stop(process);
        }
    }

    /// <summary>The app on the device stand-in, driven through its text screen.</summary>
    public sealed class Phone : IDisposable
    {
        readonly StringBuilder output = new StringBuilder();
        readonly Process process;
        int mark, showsSent;

        public readonly string Home;

        public Phone(Backend backend, string home = null, string launchmode = null)
        {
            Home = home ?? Built.NewHome();
            process = Built.Start(Built.Dll("Device", "Device"), launchmode ?? "", info =>
            {
                info.Environment["HOME"] = Home;
                info.Environment["IBDFIGHTER_SERVICE_URL"] = backend?.Url ?? "http://127.0.0.1:9";
                info.Environment["IBDFIGHTER_ANALYTICS_URL"] = (backend?.Url ?? "http://127.0.0.1:9") + "/collect";
            }, output);
        }

        public string Output { get { lock (output) return output.ToString(); } }

        /// <summary>Sends one command to the screen.</summary>
        public Phone Do(string command)
        {
            process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
            return this;
        }

        /// <summary>
        /// Shows the screen until what it printed since the last wait holds every text; returns that output.
        /// One show at a time, so no show still queued prints an earlier screen after the wait.
        /// </summary>
        public string WaitFor(params string[] texts)
        {
            var deadline = DateTime.Now.AddSeconds(30);
            while (true)
            {
                Thread.Sleep(200);
                string printed = Output;
                bool shown = Regex.Matches(printed, "^> show$", RegexOptions.Multiline).Count >= showsSent;
                string seen = printed.Substring(mark);
                if (shown && texts.All(seen.Contains))
                {
                    Thread.Sleep(150);
                    mark = Output.Length;
                    return Output.Substring(printed.Length - seen.Length);
                }
                Assert.True(DateTime.Now < deadline && !process.HasExited, $"waited for \"{string.Join("\", \"", texts)}\", the app printed:\n{seen}");
                if (shown)
                {
                    Do("show");
                    showsSent++;
                }
            }
        }

        /// <summary>Ends the input, as the user leaving the app, and waits for the process to end.</summary>
        public void Dispose()
        {
            try
            {
                process.StandardInput.Close();
            }
            catch (IOException)
            {
            }
            Built.Stop(process);
        }
    }
}

namespace IBDFighter.Tests
{
    /// <summary>Steps that many jobs start with, taken through the app's pages.</summary>
    static class Flows
    {
        /// <summary>Registers a new account from the login page and leaves the phone on ProfilePage1.</summary>
        public static Phone Register(this Phone phone, string email, string password = "secret123")
        {
            phone.WaitFor("Page MainLoginPage");
            phone.Do("tap EmailSignIn").WaitFor("Page EmailLoginPage");
            phone.Do("set emailaddress " + email).Do("tap ButtonNext").WaitFor("Page NewRegistrationPage");
            phone.Do("set entry_password " + password).Do("tap ButtonNext").WaitFor("Page ProfilePage1");
            return phone;
        }

        /// <summary>Takes the profile wizard with its preset values and leaves the phone on the home page.</summary>
        public static Phone FinishWizard(this Phone phone)
        {
            foreach (var page in new[] { "ProfilePage2", "ProfilePage3", "ProfilePage4" })
                phone.Do("tap ButtonNext").WaitFor("Page " + page);
            phone.Do("tap ButtonNext").WaitFor("Page HomePage");
            return phone;
        }
    }
}
