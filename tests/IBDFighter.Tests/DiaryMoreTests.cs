/*
 * Tests diary entries from end to end and checks what reaches the backend. Entries of each kind
 * are made from the home tiles, and the synced user_record and user_comment rows are then read
 * back through the Backend and compared with the values chosen on screen. Other tests relaunch the
 * app against a backend started with version settings to get the update prompts, post a tip row
 * straight to the backend while tips are switched off, or empty the sport and relaxation lists in
 * the app's database to get the load warning.
 */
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
    static class DiarySteps
    {
        // The screen takes each command once the app is idle, so steps through pages need no waits between them;
        // shows still queued from the last wait print its page again, so a wait looks for something new.

        /// <summary>Taps a home tile and takes the event type page (the type remembered) to the date and time page.</summary>
        public static Phone Open(this Phone phone, string tile) => phone.Do("tap " + tile).Do("tap ButtonNext");

        /// <summary>Sets the from-to pickers (sleep, sport) and continues to the category's page.</summary>
        public static Phone FromTo(this Phone phone, string fromDate, string from, string to) =>
            phone.Do("set datepick1a " + fromDate).Do("set timepick1a " + from).Do("set timepick1b " + to).Do("tap ButtonNext");
    }

    public class DiaryMoreTests
    {
        /// <summary>
        /// Tapping Update on either prompt prints this link to the app's store page.
        /// </summary>
        const string StoreLink = "[link] http://play.google.com/store/apps/details?id=com.brivaria.ibdfighter";

        [Fact]
        public void EachEntryIsPostedSyncedAndMarkedOnHomeAndIdeasAreSent()
        {
            using var backend = new Backend();
            using var phone = new Phone(backend);
            phone.Register("more@example.com");
            // This starts from the first profile page. Two pages on, the units picker is set to
            // imperial, and two more taps end the wizard on the home page with the first tip
            // showing.
            phone.Do("tap ButtonNext").Do("tap ButtonNext").Do("set UnitsPicker Imperial (ft, lbs, °F)").Do("tap ButtonNext").Do("tap ButtonNext");
            phone.WaitFor("Page HomePage", "ToasterLabel \"Keep a routine\"");
            // This idea becomes the comment HomePage:More charts please, which is checked at the
            // end.
            phone.Do("set IdeaEntry More charts please").Do("tap SendIdea").WaitFor("Thank you for your idea!");

            // The ButtonNext passes the date and time page as it stands, and amount 3 becomes
            // CigaretteAmount 3.
            phone.Open("Cigarettes").Do("tap ButtonNext").Do("set AmountPicker 3").Do("tap ButtonSend");
            // Home then marks the category with an up arrow, lists it among the last added, and
            // moves on from Keep a routine to the next tip.
            phone.WaitFor("Page HomePage", "BoxView CigaretteArrowUp", "StackLayout LastAddedRow3", "ToasterLabel \"Look for patterns\"");

            var yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
            // 22:30 yesterday to 06:45 runs past midnight: 8 h 15 min, that is 29700 seconds, as
            // asserted below. Scale2 gives SleepQuality 2.
            phone.Open("Sleep").FromTo(yesterday, "22:30", "06:45").Do("tap Scale2").WaitFor("Page HomePage", "BoxView SleepArrowUp", "LastRecordTimeRow3 \"22:30");

            // 10:00 to 11:15 is 75 minutes, that is 4500 seconds, at intensity 3.
            phone.Open("Sport").FromTo(yesterday, "10:00", "11:15").Do("tap Running").Do("tap Scale3").WaitFor("Page HomePage", "BoxView SportArrowUp", "LastRecordTimeRow3 \"10:00");
            // The second sport entry taps only the tile and reaches the sport page, where Running
            // is listed under Recently chosen. 17:00 to 18:00 is 3600 seconds, at intensity 5.
            phone.Do("tap Sport").FromTo(yesterday, "17:00", "18:00").WaitFor("Page SportPage", "Recently chosen");
            phone.Do("tap Running").Do("tap Scale5").WaitFor("Page HomePage", "LastRecordTimeRow3 \"17:00");

            // With imperial units the weight page shows lbs. 180.8 lbs is about 82.01 kg, and the
            // record holds 82.0.
            phone.Open("Weight").Do("tap ButtonNext").WaitFor("Page WeightPage", "label_weightunit \"lbs\"");
            phone.Do("set WeightPicker 180.8").Do("tap ButtonSend").WaitFor("Page HomePage", "BoxView WeightArrowUp", "StackLayout LastAddedRow4");

            // This mood choice is stored as MoodLevel 0.
            phone.Open("Mood").Do("tap ButtonNext").Do("tap Looking forward to something").WaitFor("Page HomePage", "BoxView MoodArrowUp");

            // Music is stored as RelaxId 4.
            phone.Open("Relaxation").Do("tap ButtonNext").Do("tap Music").WaitFor("Page HomePage", "BoxView RelaxArrowUp", "StackLayout LastAddedRow4");

            // The stress page sends an idea instead of a record, and three backs return to home.
            phone.Open("Stress").Do("tap ButtonNext").Do("set IdeaEntry Noise").Do("tap SendIdea").WaitFor("Page StressPage1", "Thank you for your idea!");
            phone.Do("back").Do("back").Do("back").WaitFor("Page HomePage");

            // There are seven records: one each for cigarettes, sleep, weight, mood and
            // relaxation, and two for sport. The stress idea adds none.
            var records = backend.Rows(phone, "user_record", 7);
            Assert.Equal(7, records.Length);
            // Keeps the records whose flag for the given event is true.
            JsonObject[] Of(string evt) => records.Where(r => (bool)r[evt]).ToArray();
            Assert.Equal(3, (int)Of("CigaretteEvent").Single()["CigaretteAmount"]);
            var sleep = Of("SleepEvent").Single();
            Assert.Equal(2, (int)sleep["SleepQuality"]);
            Assert.Equal(8 * 3600 + 15 * 60, (int)sleep["SleepStopTimestamp"] - (int)sleep["SleepStartTimestamp"]);
            // Sorting by intensity puts the 10:00 entry (3) before the 17:00 one (5), so the
            // durations come as 4500 and then 3600. Both Running entries carry SportId 2.
            var sports = Of("SportEvent").OrderBy(r => (int)r["SportIntensity"]).ToArray();
            Assert.Equal(new[] { 3, 5 }, sports.Select(r => (int)r["SportIntensity"]));
            Assert.Equal(new[] { 75 * 60, 3600 }, sports.Select(r => (int)r["SportStopTimestamp"] - (int)r["SportStartTimestamp"]));
            Assert.All(sports, r => Assert.Equal(2, (int)r["SportId"]));
            Assert.Equal(82.0, (double)Of("WeightEvent").Single()["WeightValue"]);
            Assert.Equal(0, (int)Of("MoodEvent").Single()["MoodLevel"]);
            Assert.Equal(4, (int)Of("RelaxEvent").Single()["RelaxId"]);
            Assert.Equal(new[] { "HomePage:More charts please", "StressPage:Noise" },
                backend.Rows(phone, "user_comment", 2).Select(r => r["Category"] + ":" + r["Comment"]).OrderBy(c => c));
        }

        [Fact]
        public void AnOptionalUpdateAsksAndARequiredOneOpensTheStore()
        {
            string home;
            // With a latest version of 9.0, the first phone only registers, and the relaunch on
            // its home shows the optional prompt with Update and Later.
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
            // A minimum version of 9.0 makes the update required: the same home, relaunched, gets
            // a prompt whose only button is Update.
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
            phone.Do("menu").Do("tap settings").WaitFor("Page MainSettingsPage");
            // Tips and the last-entry marker are switched off in the settings before any entry is
            // made.
            phone.Do("set ShowToasters false").Do("set LastEntryNotif false").Do("back").WaitFor("Page HomePage");

            // A critical tip row goes straight into the backend's user_toaster table. Its times
            // are in Unix seconds, and its content is a JSON string in body.
            var body = new JsonObject { ["Type"] = 3, ["Command"] = "", ["Critical"] = true, ["Text"] = "Please update your profile.", ["Title"] = "Important", ["LinkUrlDroid"] = "", ["LinkUrliOS"] = "" };
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var row = new JsonObject
            {
                ["record_id"] = Guid.NewGuid().ToString(), ["created_at"] = now, ["updated_at"] = now, ["original_created_at"] = now,
                ["original_updated_at"] = now, ["deleted"] = false, ["body"] = body.ToJsonString(),
            };
            // The client comes from the backend for this phone. EnsureSuccessStatusCode throws
            // unless the post succeeded.
            using (var client = backend.Client(phone))
                client.Send(new HttpRequestMessage(HttpMethod.Post, backend.Url + "/v3/table-sync/exec?tableName=user_toaster")
                    { Content = new StringContent(new JsonArray(row).ToJsonString(), Encoding.UTF8, "application/json") }).EnsureSuccessStatusCode();

            phone.Open("Cigarettes").Do("tap ButtonNext").WaitFor("Page CigarettePage");
            // With both settings off, the home page after an entry shows no arrows, no last-added
            // rows and neither ordinary tip. WaitFor returns the printed page that the asserts
            // check.
            var home = phone.Do("tap ButtonSend").WaitFor("Page HomePage", "Entry IdeaEntry");
            Assert.DoesNotContain("ArrowUp", home);
            Assert.DoesNotContain("LastAddedRow", home);
            Assert.DoesNotContain("Keep a routine", home);
            Assert.DoesNotContain("Look for patterns", home);

            // Leaving the cigarette page with back brings home again, and home now shows the
            // critical tip.
            phone.Do("tap Cigarettes").Do("back").WaitFor("Page HomePage", "ToasterLabel \"Important\"", "Please update your profile.");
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
            // The first phone is closed before its database is edited. Both lists are emptied, so
            // the next start finds no sport or relaxation items.
            using (var db = new SQLite.SQLiteConnection(Path.Combine(home, "Documents", "IbdSQLite.db3")))
            {
                db.Execute("DELETE FROM list_sport");
                db.Execute("DELETE FROM list_relax");
            }
            using (var phone = new Phone(backend, home))
            {
                phone.WaitFor("Page HomePage");
                // Both pages warn with the same alert, and OK returns to home.
                phone.Open("Sport").FromTo(DateTime.Today.ToString("yyyy-MM-dd"), "10:00", "11:00").WaitFor("Page SportPage", "[alert] Unable to load the lists. Please try again later.");
                phone.Do("tap OK").WaitFor("Page HomePage");
                phone.Open("Relaxation").Do("tap ButtonNext").WaitFor("Page RelaxPage", "[alert] Unable to load the lists. Please try again later.");
                phone.Do("tap OK").WaitFor("Page HomePage");
            }
        }
    }
}
