using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Xunit;

namespace IBDFighter.Tests
{
    public class DiaryMoreTests
    {
        const string StoreLink = "[link] http://play.google.com/store/apps/details?id=com.brivaria.ibdfighter";

        /// <summary>Taps a home tile and takes the event type page (not remembered) to the date and time page.</summary>
        static void Open(Phone phone, string tile)
        {
            phone.Do("tap " + tile).WaitFor("Page EventTypeSelector");
            phone.Do("set RememberSwitch false").Do("tap ButtonNext").WaitFor("Page DateTimeSelector");
        }

        /// <summary>Sets the from-to pickers (sleep, sport) and continues to the category's page.</summary>
        static void FromTo(Phone phone, string fromDate, string from, string to, string page)
        {
            phone.Do("set datepick1a " + fromDate).Do("set timepick1a " + from).Do("set timepick1b " + to);
            phone.Do("tap ButtonNext").WaitFor("Page " + page);
        }

        static HttpClient Client(Phone phone)
        {
            var account = JsonNode.Parse(File.ReadAllText(Path.Combine(phone.Home, "Documents", "accounts.json")))["IBD Fighter"][0];
            var client = new HttpClient();
            client.DefaultRequestHeaders.Add("X-User", (string)account["Username"]);
            client.DefaultRequestHeaders.Add("X-Secret", (string)account["Properties"]["Password"]);
            return client;
        }

        /// <summary>The json of the user's rows of a table on the backend, once there are count of them.</summary>
        static JsonObject[] Rows(Backend backend, Phone phone, string table, int count)
        {
            using var client = Client(phone);
            for (var deadline = DateTime.Now.AddSeconds(20); ; Thread.Sleep(500))
            {
                var rows = JsonNode.Parse(client.GetStringAsync($"{backend.Url}/v3/table-sync/exec?tableName={table}&sinceSeq=0").Result).AsArray()
                    .Select(r => JsonNode.Parse((string)r["json"]).AsObject()).ToArray();
                if (rows.Length >= count || DateTime.Now > deadline)
                    return rows;
            }
        }

        [Fact]
        public void EachEntryIsPostedSyncedAndMarkedOnHomeAndIdeasAreSent()
        {
            using var backend = new Backend();
            using var phone = new Phone(backend);
            phone.Register("more@example.com");
            phone.Do("tap ButtonNext").WaitFor("Page ProfilePage2");
            phone.Do("tap ButtonNext").WaitFor("Page ProfilePage3");
            phone.Do("set UnitsPicker Imperial (ft, lbs, °F)").Do("tap ButtonNext").WaitFor("Page ProfilePage4");
            phone.Do("tap ButtonNext").WaitFor("Page HomePage", "ToasterLabel \"Keep a routine\"");

            phone.Do("set IdeaEntry More charts please").Do("tap SendIdea").WaitFor("Thank you for your idea!");

            Open(phone, "Cigarettes");
            phone.Do("tap ButtonNext").WaitFor("Page CigarettePage");
            phone.Do("set AmountPicker 3").Do("tap ButtonSend");
            var home = phone.WaitFor("Page HomePage", "BoxView CigaretteArrowUp", "StackLayout LastAddedRow3", "ToasterLabel \"Look for patterns\"");
            Assert.DoesNotContain("Keep a routine", home);

            var yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
            Open(phone, "Sleep");
            FromTo(phone, yesterday, "22:30", "06:45", "SleepPage");
            phone.Do("tap Scale2").WaitFor("Page HomePage", "BoxView SleepArrowUp", "LastRecordTimeRow3 \"22:30");

            Open(phone, "Sport");
            FromTo(phone, yesterday, "10:00", "11:15", "SportPage");
            phone.Do("tap Running").WaitFor("Page SportPage2");
            phone.Do("tap Scale3").WaitFor("Page HomePage", "BoxView SportArrowUp", "LastRecordTimeRow3 \"10:00");
            Open(phone, "Sport");
            FromTo(phone, yesterday, "17:00", "18:00", "SportPage");
            phone.WaitFor("Recently chosen", "Label \"Running\"");
            phone.Do("tap Running").WaitFor("Page SportPage2");
            phone.Do("tap Scale5").WaitFor("Page HomePage", "LastRecordTimeRow3 \"17:00");

            Open(phone, "Weight");
            phone.Do("tap ButtonNext").WaitFor("Page WeightPage", "label_weightunit \"lbs\"");
            phone.Do("set WeightPicker 180.8").Do("tap ButtonSend").WaitFor("Page HomePage", "BoxView WeightArrowUp", "StackLayout LastAddedRow4");

            Open(phone, "Mood");
            phone.Do("tap ButtonNext").WaitFor("Page MoodPage");
            phone.Do("tap Looking forward to something").WaitFor("Page HomePage", "BoxView MoodArrowUp");

            Open(phone, "Relaxation");
            phone.Do("tap ButtonNext").WaitFor("Page RelaxPage");
            phone.Do("tap Music").WaitFor("Page HomePage", "BoxView RelaxArrowUp");
            Open(phone, "Relaxation");
            phone.Do("tap ButtonNext").WaitFor("Page RelaxPage", "Recently chosen");
            phone.Do("tap Music").WaitFor("Page HomePage", "BoxView RelaxArrowUp", "StackLayout LastAddedRow4");

            Open(phone, "Stress");
            phone.Do("tap ButtonNext").WaitFor("Page StressPage1");
            phone.Do("set IdeaEntry Noise").Do("tap SendIdea").WaitFor("Thank you for your idea!");
            phone.Do("back").WaitFor("Page DateTimeSelector");
            phone.Do("back").WaitFor("Page EventTypeSelector");
            phone.Do("back").WaitFor("Page HomePage");

            var records = Rows(backend, phone, "user_record", 8);
            Assert.Equal(8, records.Length);
            JsonObject[] Of(string evt) => records.Where(r => (bool)r[evt]).ToArray();
            Assert.Equal(3, (int)Of("CigaretteEvent").Single()["CigaretteAmount"]);
            var sleep = Of("SleepEvent").Single();
            Assert.Equal(2, (int)sleep["SleepQuality"]);
            Assert.Equal(8 * 3600 + 15 * 60, (int)sleep["SleepStopTimestamp"] - (int)sleep["SleepStartTimestamp"]);
            var sports = Of("SportEvent").OrderBy(r => (int)r["SportIntensity"]).ToArray();
            Assert.Equal(new[] { 3, 5 }, sports.Select(r => (int)r["SportIntensity"]));
            Assert.Equal(new[] { 75 * 60, 3600 }, sports.Select(r => (int)r["SportStopTimestamp"] - (int)r["SportStartTimestamp"]));
            Assert.All(sports, r => Assert.Equal(2, (int)r["SportId"]));
            Assert.Equal(82.0, (double)Of("WeightEvent").Single()["WeightValue"]);
            Assert.Equal(0, (int)Of("MoodEvent").Single()["MoodLevel"]);
            Assert.Equal(new[] { 4, 4 }, Of("RelaxEvent").Select(r => (int)r["RelaxId"]));
            Assert.Equal(new[] { "HomePage:More charts please", "StressPage:Noise" },
                Rows(backend, phone, "user_comment", 2).Select(r => r["Category"] + ":" + r["Comment"]).OrderBy(c => c));
        }

        [Fact]
        public void AnOptionalUpdateAsksAndARequiredOneOpensTheStore()
        {
            string home;
            using (var backend = new Backend("--IBDFIGHTER_LATEST_VERSION=9.0"))
            {
                using (var phone = new Phone(backend))
                {
                    phone.Register("update@example.com").FinishWizard();
                    home = phone.Home;
                }
                using (var phone = new Phone(backend, home))
                {
                    phone.WaitFor("Page HomePage", "[alert] Update available", "[alert] buttons: Update | Later");
                    phone.Do("tap Update").WaitFor(StoreLink);
                }
            }
            using (var backend = new Backend("--IBDFIGHTER_MIN_VERSION=9.0"))
            using (var phone = new Phone(backend, home))
            {
                phone.WaitFor("Page HomePage", "[alert] Update required", "[alert] buttons: Update");
                phone.Do("tap Update").WaitFor(StoreLink);
            }
        }

        [Fact]
        public void WithTipsAndTheMarkerOffHomeShowsOnlyACriticalTip()
        {
            using var backend = new Backend();
            using var phone = new Phone(backend);
            phone.Register("tips@example.com").FinishWizard();
            phone.Do("menu").WaitFor("Page HamburgerPage");
            phone.Do("tap settings").WaitFor("Page MainSettingsPage");
            phone.Do("set ShowToasters false").Do("set LastEntryNotif false").Do("back").WaitFor("Page HomePage");

            var body = new JsonObject { ["Type"] = 3, ["Command"] = "", ["Critical"] = true, ["Text"] = "Please update your profile.", ["Title"] = "Important", ["LinkUrlDroid"] = "", ["LinkUrliOS"] = "" };
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var row = new JsonObject
            {
                ["record_id"] = Guid.NewGuid().ToString(), ["created_at"] = now, ["updated_at"] = now, ["original_created_at"] = now,
                ["original_updated_at"] = now, ["deleted"] = false, ["body"] = body.ToJsonString(),
            };
            using (var client = Client(phone))
                client.PostAsync(backend.Url + "/v3/table-sync/exec?tableName=user_toaster", new StringContent(new JsonArray(row).ToJsonString(), Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();

            Open(phone, "Cigarettes");
            phone.Do("tap ButtonNext").WaitFor("Page CigarettePage");
            phone.Do("tap ButtonSend");
            var home = phone.WaitFor("Page HomePage", "Entry IdeaEntry");
            Assert.DoesNotContain("ArrowUp", home);
            Assert.DoesNotContain("LastAddedRow", home);
            Assert.DoesNotContain("Keep a routine", home);
            Assert.DoesNotContain("Look for patterns", home);

            phone.Do("tap Cigarettes").WaitFor("Page EventTypeSelector");
            phone.Do("back").WaitFor("Page HomePage", "ToasterLabel \"Important\"", "Please update your profile.");
        }

        [Fact]
        public void SportAndRelaxationWarnWhenTheirListIsEmpty()
        {
            using var backend = new Backend();
            string home;
            using (var phone = new Phone(backend))
            {
                phone.Register("empty@example.com").FinishWizard();
                home = phone.Home;
            }
            using (var db = new SQLite.SQLiteConnection(Path.Combine(home, "Documents", "IbdSQLite.db3")))
            {
                db.Execute("DELETE FROM list_sport");
                db.Execute("DELETE FROM list_relax");
            }
            using (var phone = new Phone(backend, home))
            {
                phone.WaitFor("Page HomePage");
                Open(phone, "Sport");
                FromTo(phone, DateTime.Today.ToString("yyyy-MM-dd"), "10:00", "11:00", "SportPage");
                phone.WaitFor("[alert] Unable to load the lists. Please try again later.");
                phone.Do("tap OK").WaitFor("Page HomePage");
                Open(phone, "Relaxation");
                phone.Do("tap ButtonNext").WaitFor("Page RelaxPage", "[alert] Unable to load the lists. Please try again later.");
                phone.Do("tap OK").WaitFor("Page HomePage");
            }
        }
    }
}
