/*
 * Checks where the app starts. With no backend and no account it shows the login page. Once
 * registered, a restart on the same Home opens HomePage. Launch mode "1" opens AnalysisPage first.
 */
using Xunit;

namespace IBDFighter.Tests
{
    public class StartTests
    {
        [Fact]
        public void WithoutAnAccountTheLoginPageOpensAndLeadsToTheEmailPage()
        {
            // A null backend is enough, since only local pages are visited.
            using var phone = new Phone(null);
            phone.WaitFor("Page MainLoginPage", "Button EmailSignIn");
            phone.Do("tap EmailSignIn").WaitFor("Page EmailLoginPage", "Entry emailaddress");
        }

        [Fact]
        public void SignedInTheMainPageOpensWithHomeAndLaunchModeOneShowsObservations()
        {
            using var backend = new Backend();
            string home;
            using (var phone = new Phone(backend))
            {
                phone.Register("start@example.com").FinishWizard();
                home = phone.Home;
            }
            using (var phone = new Phone(backend, home))
            {
                phone.WaitFor("Page HomePage", "IconToilet");
                phone.Do("menu").WaitFor("Page HamburgerPage");
            }
            using (var phone = new Phone(backend, home, "1"))
            {
                // The observations open once: a type changed through the date page leads on to the entry.
                phone.WaitFor("Page AnalysisPage");
                phone.Do("back").WaitFor("Page HomePage");
                // Change on the date page goes back to the type page, and the next pages lead to
                // the toilet entry. Two scale taps save it and return home.
                phone.Do("tap IconToilet").WaitFor("Page EventTypeSelector");
                phone.Do("tap ButtonNext").WaitFor("Page DateTimeSelector");
                phone.Do("tap Change").WaitFor("Page EventTypeSelector");
                phone.Do("tap ButtonNext").WaitFor("Page DateTimeSelector");
                phone.Do("tap ButtonNext").WaitFor("Page ToiletPage1");
                phone.Do("tap Scale2").WaitFor("Page ToiletPage2");
                phone.Do("tap Scale3").WaitFor("Page HomePage");
            }
        }
    }
}
