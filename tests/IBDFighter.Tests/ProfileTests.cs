/*
 * Drives the app through a scripted Phone against a Backend to check the profile wizard, the
 * profile page, the hamburger menu, the settings and the about page. Phone.Do sends commands such
 * as tap, set, menu and back. WaitFor waits for every listed string and returns the screen text,
 * which some tests then search. Restart tests keep the first phone's Home folder and open a second
 * Phone on it, so stored account, profile and settings are reused.
 */
using System;
using Xunit;

namespace IBDFighter.Tests
{
    public class ProfileTests
    {
        /// <summary>
        /// Only the year is used: the label is the current year minus 1990, the birth year set in
        /// the wizard test.
        /// </summary>
        static readonly string Age = $"Label \"{DateTime.Now.Year - 1990}\"";

        /// <summary>
        /// Starts from whatever page is showing, opens the menu, taps the item and waits for its
        /// page. It returns the phone so calls can be chained.
        /// </summary>
        static Phone Open(Phone phone, string item, string page)
        {
            phone.Do("menu").WaitFor("Page HamburgerPage");
            phone.Do("tap " + item).WaitFor("Page " + page);
            return phone;
        }

        /// <summary>Records a drink from the home page (choosing "unrelated" the first time) and goes home.</summary>
        static string Drink(Phone phone, string drink, bool first = false)
        {
            phone.Do("tap Drink");
            // Only the first drink of a new account asks for the event type. Later drinks go
            // straight to the date page.
            if (first)
            {
                phone.WaitFor("Page EventTypeSelector");
                phone.Do("tap UnrelatedEvent").Do("tap ButtonNext");
            }
            phone.WaitFor("Page DateTimeSelector");
            phone.Do("tap eventNow").Do("tap ButtonNext").WaitFor("Page DrinkPage");
            phone.Do("set DrinkPicker " + drink).Do("tap ButtonSend");
            // The returned screen text lets callers check whether LastAddedRow2 or ToasterLabel
            // appeared.
            return phone.WaitFor("Page HomePage", "IconToilet");
        }

        [Fact]
        public void TheWizardSavesTheProfileAndChangeDetailsReturnsToTheProfilePage()
        {
            // The backend outlives both phones, so the restarted phone finds the same account.
            using var backend = new Backend();
            string home;
            using (var phone = new Phone(backend))
            {
                phone.Register("wizard@example.com");
                phone.Do("set GenderPicker Woman").Do("tap ButtonNext").WaitFor("Page ProfilePage2");
                phone.Do("set DiseasePicker Other").Do("set OtherDiseaseEntry Pouchitis").Do("tap ButtonNext").WaitFor("Page ProfilePage3");
                // The height and weight chosen carry over to the other system.
                phone.Do("set datepick 1990-05-17").Do("set HeightPicker 182").Do("set WeightPicker 80").Do("set UnitsPicker Imperial (ft, lbs, °F)")
                    .WaitFor("Your height (ft, in)", "HeightPicker \"6 ft 0 in\"", "WeightPicker \"176.4\"", "5 ft 11 in | 6 ft 0 in | 6 ft 1 in");
                // Worked numbers: 182 cm is 71.65 in, shown as 6 ft 0 in between 5 ft 11 in and 6
                // ft 1 in. 80 kg times 2.2046 is 176.37, shown as 176.4. Setting the converted
                // values again keeps them as they are.
                phone.Do("set HeightPicker 6 ft 0 in").Do("set WeightPicker 176.4").Do("tap ButtonNext").WaitFor("Page ProfilePage4", "Biologics");
                phone.Do("set TreatmentPicker Biologics").Do("tap ButtonNext").WaitFor("Page HomePage");
                // Home is saved before the phone is disposed so the next Phone reopens the same
                // data and starts on HomePage without logging in.
                home = phone.Home;
            }
            using (var phone = new Phone(backend, home))
            {
                phone.WaitFor("Page HomePage");
                Open(phone, "myProfile", "MainProfilePage");
                // The profile page still shows the imperial units and the age worked out from the
                // birth date.
                phone.WaitFor("\"Woman\"", "\"Other\"", "\"Biologics\"", "\"6 ft 0 in\"", "\"176.4\"", "\"lbs\"", Age);
                phone.Do("tap Change your details").WaitFor("GenderPicker \"Woman\"");
                // The free-text disease is kept while the picker still reads Other. It is checked
                // before the test switches to Crohn's disease.
                phone.Do("set GenderPicker Man").Do("tap ButtonNext").WaitFor("Entry OtherDiseaseEntry \"Pouchitis\"");
                phone.Do("set DiseasePicker Crohn's disease").Do("tap ButtonNext").WaitFor("datepick \"1990-05-17\"");
                phone.Do("set UnitsPicker Metric (cm, kg, °C)").Do("set HeightPicker 180").Do("set WeightPicker 80").Do("tap ButtonNext").WaitFor("Page ProfilePage4");
                phone.Do("set TreatmentPicker Surgery").Do("tap ButtonNext");
                // When the wizard is started from the profile page, it returns there instead of
                // HomePage, showing the new metric values.
                phone.WaitFor("Page MainProfilePage", "\"Man\"", "\"Crohn's disease\"", "\"Surgery\"", "\"180\"", "\"cm\"", "\"80\"", "\"kg\"");
                // Changed a second time from the profile page the wizard opened, it comes back there again.
                phone.Do("tap Change your details").WaitFor("Page ProfilePage1");
                // No field is changed, so each Next goes one page on and the last returns to
                // MainProfilePage.
                foreach (var page in new[] { "ProfilePage2", "ProfilePage3", "ProfilePage4", "MainProfilePage" })
                    phone.Do("tap ButtonNext").WaitFor("Page " + page);
            }
        }

        [Fact]
        public void TheProfilePageShowsTheDetailsAndItsLinksOpenTheirPages()
        {
            using var backend = new Backend();
            using var phone = new Phone(backend);
            phone.Register("page@example.com").FinishWizard();
            Open(phone, "myProfile", "MainProfilePage");
            // These are the values left by FinishWizard, with the age worked out from 1981 by year
            // only.
            phone.WaitFor("\"page@example.com\"", "\"Man\"", "\"Ulcerative colitis\"", "\"No treatment\"",
                "\"170\"", "\"cm\"", "\"70\"", "\"kg\"", $"Label \"{DateTime.Now.Year - 1981}\"");
            phone.Do("tap Change your password").WaitFor("Page ChangePasswordPage1");
            // Back from each linked page returns to the profile page, so the next link can be
            // tapped.
            phone.Do("back").WaitFor("Page MainProfilePage");
            phone.Do("tap Change your details").WaitFor("Page ProfilePage1");
            phone.Do("back").WaitFor("Page MainProfilePage");
            // An external target appears in the screen text as a "[link]" line, not as a page.
            phone.Do("tap Manage subscription").WaitFor("[link] https://play.google.com/store/account/subscriptions");
            phone.Do("tap Log out").WaitFor("Page MainLoginPage");
        }

        [Fact]
        public void EachMenuItemOpensItsPageAndClosesTheMenu()
        {
            using var backend = new Backend();
            using var phone = new Phone(backend);
            phone.Register("menu@example.com").FinishWizard();
            // The menu header shows the account email, and tapping it opens the profile page.
            phone.Do("menu").WaitFor("Label labelUserEmail \"menu@example.com\"");
            phone.Do("tap labelUserEmail").WaitFor("Page MainProfilePage");
            // Order matters because each Open starts from the page the previous one left.
            // Statistics and observations both open AnalysisPage, and addRecord ends on HomePage.
            foreach (var (item, page) in new[] { ("myProfile", "MainProfilePage"), ("showRecords", "RecordListPage"), ("statistics", "AnalysisPage"),
                ("observations", "AnalysisPage"), ("settings", "MainSettingsPage"), ("aboutProject", "AboutPage"), ("addRecord", "HomePage") })
                Open(phone, item, page);
        }

        [Fact]
        public void SettingsAreKeptAcrossARestartAndTheHomePageAndLastSelectionsFollowThem()
        {
            using var backend = new Backend();
            string home;
            using (var phone = new Phone(backend))
            {
                phone.Register("settings@example.com").FinishWizard();
                // On a new account toasters are shown, and the first drink adds a LastAddedRow2
                // row.
                Assert.Contains("ToasterLabel", phone.WaitFor("Page HomePage"));
                Assert.Contains("LastAddedRow2", Drink(phone, "Beer", true));
                Open(phone, "settings", "MainSettingsPage");
                // Waiting for HistoryCount "5" makes sure the settings are applied before leaving
                // the page.
                phone.Do("set LastEntryNotif false").Do("set ShowToasters false").Do("set HistoryCount 5").WaitFor("HistoryCount \"5\"");
                Open(phone, "addRecord", "HomePage");
                // Four more drinks after Beer make five, which matches HistoryCount 5.
                foreach (var drink in new[] { "Coffee", "Milk", "Tea", "Water" })
                {
                    var screen = Drink(phone, drink);
                    // With LastEntryNotif and ShowToasters off, neither the row nor a toaster
                    // appears after a drink.
                    Assert.DoesNotContain("LastAddedRow2", screen);
                    Assert.DoesNotContain("ToasterLabel", screen);
                }
                home = phone.Home;
            }
            using (var phone = new Phone(backend, home))
            {
                phone.WaitFor("Page HomePage");
                Open(phone, "settings", "MainSettingsPage");
                phone.WaitFor("LastEntryNotif \"false\"", "ShowToasters \"false\"", "HistoryCount \"5\"");
                // Turning LastEntryNotif back on after the restart brings LastAddedRow2 back on
                // HomePage.
                phone.Do("set LastEntryNotif true").WaitFor("LastEntryNotif \"true\"");
                Open(phone, "addRecord", "HomePage");
                phone.WaitFor("LastAddedRow2");
                // Five recent drinks are kept and offered, one more than the default count.
                phone.Do("tap Drink").WaitFor("Page DateTimeSelector");
                phone.Do("tap eventNow").Do("tap ButtonNext").WaitFor("Page DrinkPage", "Water 200 ml", "Tea 200 ml", "Milk 200 ml", "Coffee 200 ml", "Beer 200 ml");
            }
        }

        [Fact]
        public void TheAboutPageShowsTheVersionTermsPrivacyAndTheOpenSourceLinks()
        {
            using var backend = new Backend();
            using var phone = new Phone(backend);
            phone.Register("about@example.com").FinishWizard();
            Open(phone, "aboutProject", "AboutPage");
            phone.WaitFor("applabel \"IBD Fighter v. 1.33\"");
            // Terms opens an alert with the licence text, and the assertion checks that no raw
            // "<html>" markup is shown.
            Assert.DoesNotContain("<html>", phone.Do("tap Terms").WaitFor("[alert] END USER LICENSE AGREEMENT", "It does not replace medical advice"));
            // OK closes the alert before Privacy is tapped.
            phone.Do("tap OK").Do("tap Privacy").WaitFor("[link] https://www.app-site.example/privacy-policy.html");
            phone.Do("tap OpenSource").WaitFor("Page OpenSourcePage", "Swiper, v4.0.1");
            // Each open-source entry opens its licence as an external link.
            phone.Do("tap Newtonsoft.Json").WaitFor("[link] https://raw.githubusercontent.com/JamesNK/Newtonsoft.Json/master/LICENSE.md");
        }
    }

}
