/*
 * Checks the record list, two-install sync and the analysis pages against a Backend. Post and Get
 * call the backend over HTTP with X-User and X-Secret headers. Those headers come from an account
 * object holding guid and secret, taken either from the registration response or from the phone's
 * stored accounts.json. Seq reads sync counters that the app saves in settings.prefs.json. Until
 * polls a condition so tests can wait for background sync. RecordFlows adds SignIn and Cigarettes
 * as chained steps on a Phone.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using Xunit;

namespace IBDFighter.Tests
{
    public class RecordsTests
    {
        [Fact]
        public void RecordListShowsNewestDeletableOlderByDayLoadsMoreAndDeletes()
        {
            using var backend = new Backend();
            // 41 records made elsewhere, 12 hours apart from tonight back; the oldest alone 40 days back.
            var account = Post(backend, null, "/v3/login/processRegistration", new { email = "list@example.com", password = "secret123" });
            // Tonight is 20:00 local time today, the starting point for every generated timestamp.
            var tonight = DateTime.Today.AddHours(20);
            var rows = Enumerable.Range(0, 41).Select(i =>
            {
                // For i below 40 the record is 12·i hours before tonight: i=0 is tonight, i=1 is
                // 08:00 today, i=39 is 19.5 days back. i=40 is 40 days back. CigaretteAmount is
                // i+1, so the newest shows 1 pcs and the oldest 41 pcs.
                int t = (int)new DateTimeOffset(i < 40 ? tonight.AddHours(-12 * i) : tonight.AddDays(-40)).ToUnixTimeSeconds();
                string json = JsonSerializer.Serialize(new { EventTimestamp = t, CigaretteEvent = true, CigaretteAmount = i + 1 });
                return new { record_id = Guid.NewGuid(), user_id = (string)account["guid"], version = 1, json, original_created_at = t, original_updated_at = t, deleted = false };
            });
            // Posted as the account so the rows belong to it and reach the phone when it syncs.
            Post(backend, account, "/v3/table-sync/exec?tableName=user_record", rows);

            using var phone = new Phone(backend);
            // SignIn rather than Register, because the account already exists on the backend.
            phone.SignIn("list@example.com").FinishWizard();
            phone.Do("menu").WaitFor("Page HamburgerPage");
            phone.Do("tap showRecords").WaitFor("Page RecordListPage", "Button loadMore");
            // Expanding the first section shows amounts 1 and 10, with a delete icon on the
            // records.
            phone.Do("tap delColapsedChapter").WaitFor("Label \"1 pcs\"", "Label \"10 pcs\"", "Image RemoveRecord");
            // The older records are grouped by day, two a day, collapsed until the day is tapped.
            phone.Do("tap 2").WaitFor("Label \"11 pcs\"", "Label \"12 pcs\"");
            // loadMore brings in older records. The label "1" that appears is tapped to show the
            // 41 pcs record from 40 days back.
            phone.Do("tap loadMore").WaitFor("Label \"1\"");
            phone.Do("tap 1").WaitFor("Label \"41 pcs\"");

            // The first RemoveRecord icon belongs to the newest record, amount 1.
            phone.Do("tap RemoveRecord").WaitFor("[progress] done");
            phone.Do("back").WaitFor("Page HomePage");
            // The closing brace in the match keeps amounts 10 to 19 from matching. The backend row
            // must be marked deleted, not removed.
            Until(() => Get(backend, account, "user_record").Any(r => (bool)r["deleted"] && r["json"].ToString().Contains("\"CigaretteAmount\":1}")));
            phone.Do("menu").WaitFor("Page HamburgerPage");
            phone.Do("tap showRecords").WaitFor("Page RecordListPage", "Button loadMore");
            string screen = phone.Do("tap delColapsedChapter").WaitFor("Label \"2 pcs\"");
            // Only text after the last "Page RecordListPage" is checked, so earlier screens in the
            // returned text are ignored.
            Assert.DoesNotContain("Label \"1 pcs\"", screen.Substring(screen.LastIndexOf("Page RecordListPage")));
        }

        [Fact]
        public void SyncSendsRecordsAndCommentsAndTheOtherInstallShowsTheRecord()
        {
            using var backend = new Backend();
            using var phone = new Phone(backend);
            phone.Register("sync@example.com").FinishWizard();
            string home2;
            // The second install signs in and is closed at once. Its Home is kept to restart it
            // after the first phone has sent data.
            using (var other = new Phone(backend))
            {
                other.SignIn("sync@example.com").FinishWizard();
                home2 = other.Home;
            }

            // Sends a comment through the idea box, then records 3 cigarettes.
            phone.Do("set IdeaEntry more charts").Do("tap SendIdea").Cigarettes("3");
            // The app made this account, so its guid and secret are read from the phone's store.
            var account = Account(phone);
            // Waits until the backend holds both a record and a comment.
            Until(() => Get(backend, account, "user_record").Count > 0 && Get(backend, account, "user_comment").Count > 0);
            // Each named counter must be above 0, so each table has been pushed or pulled at least
            // once.
            Until(() => Seq(phone, "getseq_user_record") > 0);
            foreach (var name in new[] { "postseq_user_record", "postseq_user_comment", "postseq_user_profile", "getseq_user_webcontent", "getseq_list_drink" })
                Assert.True(Seq(phone, name) > 0, name);

            using var phone2 = new Phone(backend, home2);
            phone2.WaitFor("Page HomePage");
            // The restarted install must pull user_record before its list can show the record.
            Until(() => Seq(phone2, "getseq_user_record") > 0);
            phone2.Do("menu").WaitFor("Page HamburgerPage");
            phone2.Do("tap showRecords").WaitFor("Page RecordListPage");
            phone2.Do("tap delColapsedChapter").WaitFor("Label \"Cigarettes\"", "Label \"3 pcs\"");
        }

        [Fact]
        public void AnalysisShowsTheNewestStatisticsAndObservationsOfTheUsersRecords()
        {
            using var backend = new Backend();
            string home;
            using (var phone = new Phone(backend))
            {
                phone.Register("stats@example.com").FinishWizard();
                home = phone.Home;
                phone.Do("menu").WaitFor("Page HamburgerPage");
                phone.Do("tap showRecords").WaitFor("Page RecordListPage", "No records yet");
                phone.Do("back").WaitFor("Page HomePage");

                // Each entry waits for getseq_user_webcontent to rise past the value read before
                // recording, so the analysis content reflects that entry.
                foreach (var amount in new[] { "3", "2" })
                {
                    long seen = Seq(phone, "getseq_user_webcontent");
                    phone.Cigarettes(amount);
                    Until(() => Seq(phone, "getseq_user_webcontent") > seen);
                }
                phone.Do("menu").WaitFor("Page HamburgerPage");
                phone.Do("tap statistics").WaitFor("Page AnalysisPage", "Statistics 2 entries", "Cigarettes 2");
                phone.Do("back").Do("menu").WaitFor("Page HamburgerPage");
                phone.Do("tap observations").WaitFor("Page AnalysisPage", "Observations Most recorded: Cigarettes.", "Cigarettes 3");
            }
            // Launch mode "1" opens the observations page straight away after a restart.
            using (var phone = new Phone(backend, home, "1"))
                phone.WaitFor("Page AnalysisPage", "Observations Most recorded: Cigarettes.");
        }

        static JsonObject Post(Backend backend, JsonObject account, string path, object body)
        {
            using var client = Client(account);
            // Blocks on Result, and the response body is parsed as a JSON object; for registration
            // it carries guid and secret.
            var response = client.PostAsJsonAsync(backend.Url + path, body).Result;
            return JsonNode.Parse(response.Content.ReadAsStringAsync().Result) as JsonObject;
        }

        static JsonArray Get(Backend backend, JsonObject account, string table)
        {
            using var client = Client(account);
            // Returns every row of the table for the account, including rows marked deleted.
            return JsonNode.Parse(client.GetStringAsync(backend.Url + "/v3/table-sync/exec?tableName=" + table).Result).AsArray();
        }

        /// <summary>
        /// A null account sends no headers, which registration needs. The caller disposes the
        /// client.
        /// </summary>
        static HttpClient Client(JsonObject account)
        {
            var client = new HttpClient();
            if (account != null)
            {
                client.DefaultRequestHeaders.Add("X-User", (string)account["guid"]);
                client.DefaultRequestHeaders.Add("X-Secret", (string)account["secret"]);
            }
            return client;
        }

        /// <summary>The account the phone signed in with, from its account store.</summary>
        static JsonObject Account(Phone phone)
        {
            // Reads the first entry under "IBD Fighter": Username holds the guid and
            // Properties.Password holds the secret.
            var stored = JsonNode.Parse(File.ReadAllText(Path.Combine(phone.Home, "Documents", "accounts.json")))["IBD Fighter"][0];
            return new JsonObject { ["guid"] = (string)stored["Username"], ["secret"] = (string)stored["Properties"]["Password"] };
        }

        /// <summary>A sync sequence from the app's saved context.</summary>
        static long Seq(Phone phone, string name)
        {
            try
            {
                var prefs = JsonNode.Parse(File.ReadAllText(Path.Combine(phone.Home, "Documents", "settings.prefs.json")));
                // context_key holds a JSON string, so it is parsed a second time to read the
                // counter.
                return (long)JsonNode.Parse((string)prefs["context_key"])[name];
            }
            catch (Exception e) when (e is IOException || e is JsonException)
            {
                // A missing or half-written file counts as 0, so Until keeps polling instead of
                // failing.
                return 0;
            }
        }

        static void Until(Func<bool> done)
        {
            // The condition is checked before sleeping, so one already true returns at once. After
            // 30 seconds the assertion fails the test.
            var deadline = DateTime.Now.AddSeconds(30);
            while (!done())
            {
                Assert.True(DateTime.Now < deadline, "timed out");
                Thread.Sleep(300);
            }
        }
    }

    static class RecordFlows
    {
        /// <summary>Signs in to an existing account from the login page and leaves the phone on ProfilePage1.</summary>
        public static Phone SignIn(this Phone phone, string email, string password = "secret123")
        {
            // The default password matches the one the registration in these tests uses.
            phone.OpenSignIn(email).Do("set entry_password " + password).Do("tap ButtonNext").WaitFor("Page ProfilePage1");
            return phone;
        }

        /// <summary>Records cigarettes now from the home page and comes back to it.</summary>
        public static Phone Cigarettes(this Phone phone, string amount)
        {
            phone.Do("tap Cigarettes").WaitFor("Page EventTypeSelector");
            phone.Do("set RememberSwitch false").Do("tap ButtonNext").WaitFor("Page DateTimeSelector");
            // The date page is left on its default before moving on to the amount.
            phone.Do("tap ButtonNext").WaitFor("Page CigarettePage");
            phone.Do("set AmountPicker " + amount).Do("tap ButtonSend").WaitFor("Page HomePage");
            return phone;
        }
    }
}
