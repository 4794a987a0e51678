/*
 * Tests the app's sign-up, sign-in, password recovery, password change and log-out from end to
 * end. Each test starts a Backend and then a Phone against it, sends screen commands with Do and
 * waits with WaitFor for text on the printed screen. Post and CreateAccount call the backend
 * directly: they seed accounts and records before the phone reads them, and afterwards they check
 * which password the backend accepts. StoredAccount and Rows open the files the app wrote under
 * the phone's home, so stored credentials and synced tables are checked from outside the app. A
 * Phone built with an earlier phone's Home starts the app again on the same files, as a relaunch
 * would.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using SQLite;
using Xunit;

namespace IBDFighter.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// One client serves every request of every test. It carries no credentials of its own;
        /// Post adds them to each request.
        /// </summary>
        static readonly HttpClient http = new HttpClient();

        /// <summary>Posts JSON to the backend stand-in; returns the reply's status and body.</summary>
        static (int Status, JToken Body) Post(Backend backend, string path, object body, JObject account = null)
        {
            // The body may be any object and is turned into JSON. With an account, its guid and
            // secret go into the X-User and X-Secret headers, as the table-sync posts below need.
            // Send blocks until the reply comes, and JToken.Parse throws if the reply body is not
            // JSON.
            var request = new HttpRequestMessage(HttpMethod.Post, backend.Url + path)
            {
                Content = new StringContent(JToken.FromObject(body).ToString(), Encoding.UTF8, "application/json")
            };
            if (account != null)
            {
                request.Headers.Add("X-User", (string)account["guid"]);
                request.Headers.Add("X-Secret", (string)account["secret"]);
            }
            var response = http.Send(request);
            return ((int)response.StatusCode, JToken.Parse(response.Content.ReadAsStringAsync().Result));
        }

        /// <summary>
        /// Registers straight at the backend without the app. The returned object carries the guid
        /// and secret that Post sends for this account, and the default password is the one the
        /// tests later type into entry_password.
        /// </summary>
        static JObject CreateAccount(Backend backend, string email, string password = "secret123")
        {
            return (JObject)Post(backend, "/v3/login/processRegistration", new { email, password }).Body;
        }

        /// <summary>
        /// Reads the app's account store in Documents under the phone's home and takes the first
        /// entry under "IBD Fighter". As the asserts below show, Username holds the backend guid
        /// and Properties.Password holds the secret, not the typed password.
        /// </summary>
        static JObject StoredAccount(Phone phone)
        {
            var accounts = JObject.Parse(File.ReadAllText(Path.Combine(phone.Home, "Documents", "accounts.json")));
            return (JObject)((JArray)accounts["IBD Fighter"]).First;
        }

        /// <summary>
        /// Counts the rows of a table in the app's SQLite file; the table name goes into the query
        /// text as given.
        /// </summary>
        static int Rows(Phone phone, string table)
        {
            using var db = new SQLiteConnection(Path.Combine(phone.Home, "Documents", "IbdSQLite.db3"));
            return db.ExecuteScalar<int>("select count(*) from " + table);
        }

        [Fact]
        public void EmailPageChecksTheAddressAndShowsTermsAndPrivacy()
        {
            using var backend = new Backend();
            CreateAccount(backend, "known@example.com");
            using var phone = new Phone(backend);
            // The first page must be showing before any command, because commands act on the page
            // on top.
            phone.WaitFor("Page MainLoginPage");
            phone.Do("tap EmailSignIn").WaitFor("Page EmailLoginPage");
            phone.Do("set emailaddress bad@x").Do("tap ButtonNext").WaitFor("This does not look like a valid email address.");
            // Terms opens an alert that holds the licence text. OK must close it before Privacy is
            // tapped, because while a dialog is open a tap only reaches that dialog's buttons.
            phone.Do("tap Terms").WaitFor("[alert] END USER LICENSE AGREEMENT", "END-USER LICENCE AGREEMENT");
            phone.Do("tap OK").Do("tap Privacy").WaitFor("[link] https://www.healthapp.example/privacy-policy.html");
            phone.Do("set emailaddress new@mail.example.info").Do("tap ButtonNext").WaitFor("Page NewRegistrationPage");
            phone.Do("back").WaitFor("Page EmailLoginPage");
            // An address registered before the phone started leads to the sign-in page instead of
            // registration.
            phone.Do("set emailaddress known@example.com").Do("tap ButtonNext").WaitFor("Page AlreadyRegisteredPage");
        }

        [Fact]
        public void RegisterShowsWeakPasswordAndExistingUserThenStoresCredentialsAndPullsLists()
        {
            using var backend = new Backend();
            using var phone = new Phone(backend);
            phone.WaitFor("Page MainLoginPage");
            phone.Do("tap EmailSignIn").WaitFor("Page EmailLoginPage");
            phone.Do("set emailaddress taken@example.com").Do("tap ButtonNext").WaitFor("Page NewRegistrationPage");
            // A three-letter password gives the weak-password message, and the registration page
            // stays.
            phone.Do("set entry_password abc").Do("tap ButtonNext").WaitFor("The password is too weak.");
            // The address is registered only now, after the email page let it through as new, so
            // the next submit meets an existing account.
            CreateAccount(backend, "taken@example.com");
            phone.Do("set entry_password secret123").Do("tap ButtonNext").WaitFor("An account with this email already exists.");

            phone.Do("back").WaitFor("Page EmailLoginPage");
            phone.Do("set emailaddress fresh@example.com").Do("tap ButtonNext").WaitFor("Page NewRegistrationPage");
            phone.Do("set entry_password secret123").Do("tap ButtonNext").WaitFor("Page ProfilePage1");
            // Sign-up stores the backend's guid and secret. A fresh login with the same password
            // must return the same guid as Username and the same secret as Password.
            var stored = StoredAccount(phone);
            Assert.Equal("fresh@example.com", (string)stored["Properties"]["Email"]);
            var reply = Post(backend, "/v3/login/loginAttempt", new { email = "fresh@example.com", password = "secret123" }).Body;
            Assert.Equal((string)reply["guid"], (string)stored["Username"]);
            Assert.Equal((string)reply["secret"], (string)stored["Properties"]["Password"]);
            phone.Do("tap ButtonNext").WaitFor("Page ProfilePage2");
            phone.Do("tap ButtonNext").WaitFor("Page ProfilePage3");
            // The fourth profile page shows Biologics, one of the lists pulled after sign-up.
            phone.Do("tap ButtonNext").WaitFor("Page ProfilePage4", "Biologics");
        }

        [Fact]
        public void SignInShowsAWrongPasswordThenStoresCredentialsAndPullsProfileRecordsAndLists()
        {
            using var backend = new Backend();
            var account = CreateAccount(backend, "back@example.com");
            // The profile and record rows are seeded under this account before the phone starts,
            // so sign-in has to pull them; Gender 1 then shows as Woman on the first profile page.
            Post(backend, "/v3/table-sync/exec?tableName=user_profile", new[] { new { record_id = Guid.NewGuid(), version = 1, json = "{\"Gender\":1,\"Height\":180.0,\"Weight\":80.0}" } }, account);
            Post(backend, "/v3/table-sync/exec?tableName=user_record", new[] { new { record_id = Guid.NewGuid(), version = 1, json = "{\"EventTimestamp\":1797176919,\"CigaretteEvent\":true,\"CigaretteAmount\":3}" } }, account);

            string home;
            using (var phone = new Phone(backend).OpenSignIn("back@example.com"))
            {
                phone.Do("set entry_password wrong1234").Do("tap ButtonNext").WaitFor("Wrong email or password.");
                // After the failed attempt, 2.5 seconds pass. The output from the last closed
                // progress dialog onward must then hold no percentage line. A progress dialog must
                // have closed: otherwise LastIndexOf gives -1 and Substring throws.
                Thread.Sleep(2500);
                Assert.DoesNotMatch(@"\[progress\] \d", phone.Output.Substring(phone.Output.LastIndexOf("[progress] done")));
                phone.Do("set entry_password secret123").Do("tap ButtonNext").WaitFor("Page ProfilePage1", "Picker GenderPicker \"Woman\"");
                // The stored secret is the one issued at registration. Sign-in pulled the single
                // seeded record and six treatment list rows.
                Assert.Equal((string)account["secret"], (string)StoredAccount(phone)["Properties"]["Password"]);
                Assert.Equal(1, Rows(phone, "user_record"));
                Assert.Equal(6, Rows(phone, "list_treatment"));
                home = phone.Home;
            }
            // A second phone on the same home relaunches with the stored account and opens
            // straight on the home page.
            using var again = new Phone(backend, home);
            again.WaitFor("Page HomePage");
        }

        [Fact]
        public void ForgottenPasswordSendsANewOneThatSignsIn()
        {
            using var backend = new Backend();
            CreateAccount(backend, "forgot@example.com");
            using var phone = new Phone(backend).OpenSignIn("forgot@example.com");
            phone.Do("tap forgotpassword").WaitFor("Page ForgotPasswordPage", "forgot@example.com");
            phone.Do("tap GenerateNewPasswordButton").WaitFor("Page AlreadyRegisteredPage", "Your request has been processed.");
            // The new password is read from the mail line the backend prints. Without that line
            // Groups[1].Value is empty, so the NotEqual fails.
            string password = Regex.Match(backend.Output, @"MAIL to forgot@example\.com: your new password is (\S+)").Groups[1].Value;
            Assert.NotEqual("", password);
            phone.Do("set entry_password " + password).Do("tap ButtonNext").WaitFor("Page ProfilePage1");
        }

        [Fact]
        public void ChangePasswordChecksTheCurrentOneAndStoresTheNewSecret()
        {
            using var backend = new Backend();
            using var phone = new Phone(backend).Register("change@example.com").FinishWizard().OpenProfile();
            string oldSecret = (string)StoredAccount(phone)["Properties"]["Password"];
            // The tap names the shown text, because Find falls back to an element's text when
            // nothing has that name.
            phone.Do("tap Change your password").WaitFor("Page ChangePasswordPage1");
            phone.Do("set entry_password wrong1234").Do("tap ButtonNext").WaitFor("[alert] Wrong email or password.");
            phone.Do("tap OK").Do("set entry_password secret123").Do("tap ButtonNext").WaitFor("Page ChangePasswordPage2");
            phone.Do("set entry_password newpass456").Do("tap ButtonNext").WaitFor("[alert] Your password has been changed.");
            phone.Do("tap OK").WaitFor("Page MainProfilePage");
            phone.Do("tap Change your details").WaitFor("Page ProfilePage1");
            foreach (var page in new[] { "ProfilePage2", "ProfilePage3", "ProfilePage4", "MainProfilePage" })
                phone.Do("tap ButtonNext").WaitFor("Page " + page);

            // The new password logs in and returns the stored secret. That secret differs from the
            // earlier one, and the old password now gets 401.
            var reply = Post(backend, "/v3/login/loginAttempt", new { email = "change@example.com", password = "newpass456" });
            Assert.Equal((string)reply.Body["secret"], (string)StoredAccount(phone)["Properties"]["Password"]);
            Assert.NotEqual(oldSecret, (string)reply.Body["secret"]);
            Assert.Equal(401, Post(backend, "/v3/login/loginAttempt", new { email = "change@example.com", password = "secret123" }).Status);
        }

        [Fact]
        public void LogOutClearsCredentialsSettingsAndDatabase()
        {
            using var backend = new Backend();
            string home;
            using (var phone = new Phone(backend).Register("leave@example.com").FinishWizard().OpenProfile())
            {
                phone.Do("tap Log out").WaitFor("Page MainLoginPage");
                home = phone.Home;
                // After log-out the account list is empty, the treatment sync counter in the
                // settings is back at 0, and both tables hold no rows.
                Assert.Empty((JArray)JObject.Parse(File.ReadAllText(Path.Combine(home, "Documents", "accounts.json")))["IBD Fighter"]);
                // The settings value is itself JSON kept as a string, so its quotes are escaped in
                // the file. The literal matches backslash-quote, getseq_list_treatment,
                // backslash-quote, colon, 0.
                Assert.Contains("\\\"getseq_list_treatment\\\":0", File.ReadAllText(Path.Combine(home, "Documents", "settings.prefs.json")));
                Assert.Equal(0, Rows(phone, "list_treatment") + Rows(phone, "user_profile"));
            }
            // With no account left, the relaunch on the same files opens on the login page.
            using var again = new Phone(backend, home);
            again.WaitFor("Page MainLoginPage");
        }
    }

    /// <summary>
    /// Each step returns the phone, so steps chain after Register or FinishWizard.
    /// </summary>
    static class AccountFlows
    {
        /// <summary>
        /// The address must already be known to the backend, because the step waits for
        /// AlreadyRegisteredPage.
        /// </summary>
        public static Phone OpenSignIn(this Phone phone, string email)
        {
            phone.WaitFor("Page MainLoginPage");
            phone.Do("tap EmailSignIn").WaitFor("Page EmailLoginPage");
            phone.Do("set emailaddress " + email).Do("tap ButtonNext").WaitFor("Page AlreadyRegisteredPage");
            return phone;
        }

        public static Phone OpenProfile(this Phone phone)
        {
            // The profile is reached through the flyout: menu presents it, and myProfile is tapped
            // inside it.
            phone.Do("menu").WaitFor("Page HamburgerPage");
            phone.Do("tap myProfile").WaitFor("Page MainProfilePage");
            return phone;
        }
    }
}
