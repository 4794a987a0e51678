/*
 * End-to-end tests that drive the app process with text commands (tap, set, back, menu), then
 * check the printed screen and the user_record rows the backend holds for the signed-in user. Each
 * test starts its own backend and phone, registers a fresh account and completes the profile
 * wizard before opening diary pages. Open covers the shared path from a home tile to a category
 * page. Its asked flag must match whether the app will show the event-type page, or the first
 * WaitFor fails after 30 seconds. Backend.Rows polls until the expected number of rows arrives,
 * because home syncs them in the background.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading;
using Xunit;

namespace IBDFighter.Tests
{
    public class DiaryTests
    {
        /// <summary>From a home tile through the event type (asked only while none is remembered) and the date page to the category's page.</summary>
        static string Open(Phone phone, string tile, string page, bool asked = false)
        {
            // With asked set, the event-type page comes first; otherwise the tile goes straight to
            // the date page.
            phone.Do("tap " + tile).WaitFor(asked ? "Page EventTypeSelector" : "Page DateTimeSelector");
            if (asked)
                phone.Do("tap ButtonNext").WaitFor("Page DateTimeSelector");
            // Returns everything printed since the previous wait, so callers may pass an alert
            // line or a label instead of a page name.
            return phone.Do("tap ButtonNext").WaitFor(page);
        }

        [Fact]
        public void ATileAsksTheEventTypeUntilRememberedAndTheDatePageTakesLaterTimesRangesAndAChangedType()
        {
            using var backend = new Backend();
            using var phone = new Phone(backend);
            phone.Register("diary@example.com").FinishWizard();

            // On the first ask the remember switch is on by default.
            phone.Do("tap IconToilet").WaitFor("Page EventTypeSelector", "Switch RememberSwitch \"true\"");
            // Turning the switch off means this choice is not kept, so the next tap on the tile
            // asks again. The date page repeats the chosen type.
            phone.Do("tap Unrelated").Do("set RememberSwitch false").Do("tap ButtonNext").WaitFor("Page DateTimeSelector", "Not related to my illness");
            phone.Do("tap At another time").WaitFor("TimePicker timepick");
            // Change returns to the type question from the date page after a time has been picked.
            phone.Do("set timepick 08:30").Do("set datepick 2024-03-05").Do("tap Change").WaitFor("Page EventTypeSelector");
            // The 08:30 time picked before the type change must still be there afterwards.
            phone.Do("tap Related").Do("set RememberSwitch false").Do("tap ButtonNext").WaitFor("Page DateTimeSelector", "Related to my illness", "TimePicker timepick \"08:30\"");
            phone.Do("tap ButtonNext").WaitFor("Page ToiletPage1");
            phone.Do("tap Scale2").WaitFor("Page ToiletPage2");
            // Scale2 on the first page and Scale3 on the second record the entry. Home shows the
            // arrow and the last record time in the format "08:30 Tuesday 5.3.2024".
            phone.Do("tap Scale3").WaitFor("Page HomePage", "BoxView ToiletArrowUp", "LastRecordTimeRow1 \"08:30 Tuesday 5.3.2024\"");
            var record = backend.Rows(phone, "user_record", 1)[0];
            // The DateTime has no kind, so DateTimeOffset applies the machine's local offset. The
            // stored Unix seconds are therefore 08:30 local time on 5 March 2024, not UTC.
            Assert.Equal((int)new DateTimeOffset(new DateTime(2024, 3, 5, 8, 30, 0)).ToUnixTimeSeconds(), (int)record["EventTimestamp"]);
            // This is the expected value for Related, which proves that the type changed on the
            // date page was the one stored.
            Assert.Equal(2, (int)record["EventTypeDescriptor"]);
            // Each scale number is stored unchanged: Scale2 becomes consistence 2 and Scale3
            // becomes blood 3.
            Assert.Equal(2, (int)record["ToiletConsistence"]);
            Assert.Equal(3, (int)record["ToiletBlood"]);

            // Not remembered: asked again; remembered now, so the next tap skips the question.
            phone.Do("tap IconToilet").WaitFor("Page EventTypeSelector");
            // The switch stays at its default of on here, so Next remembers Related. Backing out
            // twice returns home without recording anything.
            phone.Do("tap ButtonNext").WaitFor("Page DateTimeSelector");
            phone.Do("back").WaitFor("Page EventTypeSelector");
            phone.Do("back").WaitFor("Page HomePage");
            // The question is skipped now, and the date page already shows the remembered type.
            phone.Do("tap IconToilet").WaitFor("Page DateTimeSelector", "Related to my illness");
            phone.Do("back").WaitFor("Page HomePage");

            // Sleep takes a range and goes on only when its end is after its start.
            phone.Do("tap IconSleep").WaitFor("Page EventTypeSelector");
            // Sleep gets a start and end picker pair, and Continue is disabled until both are set.
            phone.Do("tap ButtonNext").WaitFor("Page DateTimeSelector", "TimePicker timepick1a", "Button ButtonNext \"Continue\" disabled");
            // An end time of 06:30 after a 22:00 start on the 4th moves the end date to the 5th.
            // The trailing newline makes the match fail if " disabled" follows the button text.
            phone.Do("set timepick1a 22:00").Do("set datepick1a 2024-03-04").Do("set timepick1b 06:30").WaitFor("DatePicker datepick1b \"2024-03-05\"", "Button ButtonNext \"Continue\"\n");
            // With the end date set back to the 4th, 06:30 falls before 22:00, so Continue is
            // disabled again.
            phone.Do("set datepick1b 2024-03-04").WaitFor("Button ButtonNext \"Continue\" disabled");
            phone.Do("set datepick1b 2024-03-05").WaitFor("Button ButtonNext \"Continue\"\n");
            phone.Do("tap ButtonNext").WaitFor("Page SleepPage");
        }

        [Fact]
        public void EachListPagePostsItsFieldsAndOffersTheLastSelections()
        {
            using var backend = new Backend();
            using var phone = new Phone(backend);
            phone.Register("lists@example.com").FinishWizard();

            // asked is true on each tile's first use. The default switch then remembers the type,
            // so later opens pass false.
            Open(phone, "Stress", "Page StressPage1", true);
            phone.Do("tap Money").WaitFor("Page StressPage2");
            phone.Do("tap Scale4").WaitFor("Page HomePage", "BoxView StressArrowUp", "StackLayout LastAddedRow1");

            Open(phone, "Symptom", "Page SymptomPage1", true);
            phone.Do("tap Bloating").WaitFor("Page SymptomPage2");
            phone.Do("tap Scale2").WaitFor("Page HomePage", "BoxView SymptomArrowUp");
            Open(phone, "Symptom", "Page SymptomPage1");
            // Fever goes to a temperature page instead of the level page that Bloating led to.
            phone.Do("tap Fever").WaitFor("Page TemperaturePage", "Body temperature in °C");
            phone.Do("set DegreePicker 38.4").Do("tap ButtonSend").WaitFor("Page HomePage");

            Open(phone, "Drink", "Page DrinkPage", true);
            phone.Do("set DrinkPicker Wine").Do("set AmountPicker 250").Do("tap ButtonSend").WaitFor("Page HomePage", "BoxView DrinkArrowUp", "StackLayout LastAddedRow2");
            Open(phone, "Medication", "Page MedicamentsPage", true);
            phone.Do("set MedicamentsPicker Budesonide").Do("set AmountPicker 500").Do("tap ButtonSend").WaitFor("Page HomePage", "BoxView MedicamentsArrowUp");

            // The last selections come back and post the same entry again.
            Open(phone, "Symptom", "Page SymptomPage1");
            // The joined string requires the labels to be adjacent in this order: the most recent
            // pick first, then the earlier one, then the prompt.
            phone.WaitFor("Recently chosen", "Label \"Fever\"\nLabel \"Bloating\"\nLabel \"Choose a symptom\"");
            phone.Do("back").WaitFor("Page DateTimeSelector");
            phone.Do("back").WaitFor("Page HomePage");
            Open(phone, "Drink", "Page DrinkPage");
            // Tapping a last-selection row posts the same drink at once and returns home.
            phone.Do("tap Wine 250 ml").WaitFor("Page HomePage");
            Open(phone, "Medication", "Page MedicamentsPage");
            phone.Do("tap Budesonide 500 mg").WaitFor("Page HomePage");

            // Seven rows in total: stress, bloating, fever, and two each of drink and medication.
            var records = backend.Rows(phone, "user_record", 7);
            // Of picks the n-th row whose named event flag is true.
            JsonNode Of(string evt, int n = 0) => records.Where(r => (bool)r[evt]).ElementAt(n);
            // Money is stored as StressId 3, and Scale4 as level 4.
            Assert.Equal(new[] { 3, 4 }, new[] { (int)Of("StressEvent")["StressId"], (int)Of("StressEvent")["StressLevel"] });
            Assert.Equal(new[] { 2, 2 }, new[] { (int)Of("SymptomEvent")["SymptomId"], (int)Of("SymptomEvent")["SymptomLevel"] });
            // The fever entry is stored as a temperature event that carries its own symptom id.
            Assert.Equal(14, (int)Of("TemperatureEvent")["SymptomId"]);
            Assert.Equal(38.4, (double)Of("TemperatureEvent")["TemperatureValue"]);
            // Both drink rows and both medication rows must be equal, so the repeat from the last
            // selection posts the same ids and amounts.
            for (int n = 0; n < 2; n++)
            {
                Assert.Equal(new[] { 8, 250 }, new[] { (int)Of("DrinkEvent", n)["DrinkId"], (int)Of("DrinkEvent", n)["DrinkAmount"] });
                Assert.Equal(new[] { 2, 500 }, new[] { (int)Of("DrugsEvent", n)["DrugsId"], (int)Of("DrugsEvent", n)["DrugsAmount"] });
            }

            // The records list names the items and shows the temperature as picked.
            phone.Do("menu").WaitFor("Page HamburgerPage");
            phone.Do("tap showRecords").WaitFor("Page RecordListPage");
            // Expanding the collapsed chapter shows the drink by name and the temperature as 38.4,
            // the value picked.
            phone.Do("tap delColapsedChapter").WaitFor("Label \"Wine\"", "Label \"38.4\"");
        }

        [Fact]
        public void ImperialUnitsAreStoredMetricAndPagesWithoutListsAlert()
        {
            using var backend = new Backend();
            string home;
            // The inner using ends the first phone, closing its input and waiting for exit, before
            // its files are copied.
            using (var phone = new Phone(backend))
            {
                phone.Register("imperial@example.com");
                phone.Do("tap ButtonNext").WaitFor("Page ProfilePage2");
                phone.Do("tap ButtonNext").WaitFor("Page ProfilePage3");
                phone.Do("set UnitsPicker Imperial (ft, lbs, °F)").Do("tap ButtonNext").WaitFor("Page ProfilePage4");
                phone.Do("tap ButtonNext").WaitFor("Page HomePage");

                Open(phone, "Symptom", "Page SymptomPage1", true);
                phone.Do("tap Fever").WaitFor("Page TemperaturePage", "Body temperature in °F", "Label label_units \"°F\"");
                // 100.40 °F should be stored as (100.4 − 32) × 5 / 9 = 38.0 °C, and the assertion
                // below checks this after rounding.
                phone.Do("set DegreePicker 100.40").Do("tap ButtonSend").WaitFor("Page HomePage");
                Open(phone, "Drink", "Label label_unit \"oz\"", true);
                phone.Do("set DrinkPicker Tea").Do("set AmountPicker 8").Do("tap ButtonSend").WaitFor("Page HomePage");
                // The last selection is shown back in the user's units as "Tea 8 oz".
                Open(phone, "Drink", "Label \"Tea 8 oz\"");

                var records = backend.Rows(phone, "user_record", 2);
                var fever = records.Single(r => (bool)r["TemperatureEvent"]);
                var tea = records.Single(r => (bool)r["DrinkEvent"]);
                Assert.Equal(38.0, Math.Round((double)fever["TemperatureValue"], 1));
                // 8 oz is stored as millilitres: 8 × 29.57 ≈ 236.6, checked as 237.
                Assert.Equal(new[] { 3, 237 }, new[] { (int)tea["DrinkId"], (int)tea["DrinkAmount"] });
                home = phone.Home;
            }

            // Signed in on a device whose database lost the lists: the list pages alert and go home.
            var bare = Built.NewHome();
            Directory.CreateDirectory(Path.Combine(bare, "Documents"));
            foreach (var file in new[] { "accounts.json", "settings.prefs.json" })
                File.Copy(Path.Combine(home, "Documents", file), Path.Combine(bare, "Documents", file));
            using (var phone = new Phone(backend, bare))
            {
                phone.WaitFor("Page HomePage");
                // Drink was remembered through the copied preferences, while Medication was never
                // opened and is still asked.
                foreach (var (tile, asked) in new[] { ("Drink", false), ("Medication", true) })
                {
                    Open(phone, tile, "[alert] Unable to load the lists. Please try again later.", asked);
                    phone.Do("tap OK").WaitFor("Page HomePage");
                }
            }
        }
    }
}
