/*
 * Shows the signed-in user's stored profile as read-only labels and offers four tappable actions.
 * The constructor loads the treatment list from the local database, turns the numeric disease,
 * gender and treatment codes into text, works out age from the birth timestamp, and shows height
 * and weight either as stored metric values or converted to feet-inches and pounds. Each tap
 * handler either opens another page or resets the app to the login screen, then sends an analytics
 * event tagged with the device model and version. The constructor and three of the handlers catch
 * exceptions and report them through App.apc.PostException instead of rethrowing.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using UnitsNet;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using brivaria.ibdfighter.TxtResources;
using Acr.UserDialogs;
using brivaria.ibdfighter.Helper;

namespace brivaria.ibdfighter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainProfilePage : ContentPage
    {
        #region Fields

        /// <summary>
        /// Set by the constructor and passed on unchanged to ProfilePage1 when the user edits
        /// details.
        /// </summary>
        private Boolean m_bGoingFromLoginPage;
        /// <summary>
        /// Read once at construction; App.profile.Treatment is used as a position in this list.
        /// </summary>
        private ObservableCollection<list_treatment> ListTreatment;
        #endregion

        public MainProfilePage(Boolean bGoingFromLoginPage)
        {
            try
            {
                m_bGoingFromLoginPage = bGoingFromLoginPage;

                InitializeComponent();

                ListTreatment = new ObservableCollection<list_treatment>(AppCore.Database.GetListTreatment());

                label_email.Text = App.storeService.UserEmail;
                // Only codes 0 and 1 have their own text; any other value, including a negative
                // one, gets the generic illness text.
                switch (App.profile.Disease)
                {
                    case 0: label_disease.Text = TxtResource.txt_illness_uc; break;
                    case 1: label_disease.Text = TxtResource.txt_illness_crohn; break;
                    default: label_disease.Text = TxtResource.txt_illness_other; break;
                }

                if (App.profile.Gender == 0)
                    label_gender.Text = TxtResource.txt_man;
                else if (App.profile.Gender == 1)
                    label_gender.Text = TxtResource.txt_woman;
                else
                    label_gender.Text = "unknown";

                // The bounds check stops a stale or out-of-range index from throwing; with 3
                // treatments, index 3 or -1 shows "unknown".
                if (ListTreatment.Count > 0 && App.profile.Treatment >= 0 && App.profile.Treatment < ListTreatment.Count)
                    label_treatment.Text = ListTreatment[App.profile.Treatment].getText();
                else
                    label_treatment.Text = "unknown";


                // Age is only the difference between calendar years, so someone born in December
                // is shown a year older from January until their birthday.
                label_age.Text = (DateTime.Now.Year - brivaria.ibdfighter.Helper.InterfaceHelper.FromUnixTimeSeconds(App.profile.DateBirth).Year).ToString();


                // A unit setting of 0 shows the stored centimetres and kilograms as they are; any
                // other value converts them with UnitsNet.
                if ((int)App.profile.AppUnits == 0)
                {
                    // Default metric/cm/kg
                    label_height.Text = App.profile.Height.ToString();
                    label_weight.Text = App.profile.Weight.ToString();
                }
                else
                {
                    // For example, 180 cm becomes about 5 ft 10.9 in and 70 kg becomes 154.3 lb
                    // after "N1" formatting.
                    Length l = Length.FromCentimeters(App.profile.Height);
                    label_height.Text = l.FeetInches.ToString();

                    Mass m = Mass.FromKilograms(App.profile.Weight);
                    label_weight.Text = m.Pounds.ToString("N1");
                    // The height unit label is cleared, so the FeetInches text is the only height
                    // shown.
                    label_heightunit.Text = "";
                    label_weightunit.Text = TxtResource.txt_lbs;
                }

                // Each recognizer goes to the element named in its Add call; the handler wired to
                // it matches that element, not the local variable's name.
                TapGestureRecognizer ContactUstapGestureRecognizer = new TapGestureRecognizer();
                ContactUstapGestureRecognizer.Tapped += ChangePassword_Clicked;
                changepwd.GestureRecognizers.Add(ContactUstapGestureRecognizer);

                TapGestureRecognizer AdvicestapGestureRecognizer = new TapGestureRecognizer();
                AdvicestapGestureRecognizer.Tapped += ManageSubscription_Clicked;
                manageSubscription.GestureRecognizers.Add(AdvicestapGestureRecognizer);         

				TapGestureRecognizer LinkstapGestureRecognizer = new TapGestureRecognizer();
				LinkstapGestureRecognizer.Tapped += ChangeDetails_Clicked;
                changeDetails.GestureRecognizers.Add(LinkstapGestureRecognizer);

                TapGestureRecognizer LogouttapGestureRecognizer = new TapGestureRecognizer();
				LogouttapGestureRecognizer.Tapped += Logout_Clicked;
                Logout.GestureRecognizers.Add(LogouttapGestureRecognizer);

                // The screen is reported under this page's ToString() text.
                App.apc.GA_TrackScreen(ToString());
			}
			catch (Exception ex)
			{
                // A failure here is only logged, so the page can still appear with some labels
                // left unfilled.
                App.apc.PostException("MainProfilePage::MainProfilePage:Exception " + ex.ToString());
			}
        }

        private async void ChangePassword_Clicked(object sender, EventArgs e)
        {
            try
            {
                ChangePasswordPage1 ViewPage = new ChangePasswordPage1(App.storeService.UserEmail);
                await App.apc.PushAsync(Navigation, ViewPage);
            }
            catch (Exception ex)
            {
                App.apc.PostException("MainProfilePage::ChangePassword_Clicked:Exception " + ex.ToString());
            }

            // This runs after the try block, so the event is sent even if navigation failed; a
            // null platformInfo gives "unknown" as the device text.
            App.apc.GA_TrackEvent(App.storeService.UserGuid, "ChangePassword", App.platformInfo != null ? App.platformInfo.GetModel() + " (ver: " + App.platformInfo.GetVersion() + ")" : "unknown", "", 0);
        }

        private async void ManageSubscription_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The loading overlay stays up until the using block ends, so it covers both the
                // purchase check and any page push.
                using (UserDialogs.Instance.Loading(TxtResource.txt_loading))
                {
                    // If the check's value is true, the platform's store subscription page opens,
                    // and platforms other than Android and iOS do nothing; if it is false, the
                    // upsell page is pushed.
                    if ((await App.apc.CheckAndPurchase(false)).value)
                    {
                        switch (Device.RuntimePlatform)
                        {
                            case Device.Android:
                                Device.OpenUri(new Uri(Constants.GOOGLE_SUBSCRIPTIONS_URL));
                                break;
                            case Device.iOS:
                                Device.OpenUri(new Uri(Constants.APPSTORE_SUBSCRIPTIONS_URL));
                                break;
                        }
                    }
                    else
                    {
                        UpsellPage UpPage = new UpsellPage(AnalysisMode.Statistics);
                        await App.apc.PushAsync(Navigation, UpPage);
                    }
                }
            }
            catch (Exception ex)
            {
                App.apc.PostException("MainProfilePage::ManageSubscription_Clicked:Exception " + ex.ToString());
            }

            App.apc.GA_TrackEvent(App.storeService.UserGuid, "ManageSubscription", App.platformInfo != null ? App.platformInfo.GetModel() + " (ver: " + App.platformInfo.GetVersion() + ")" : "unknown", "", 0);
        }

        private void Logout_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Cleanup
                App.apc.CleanUp();
                
                // Replacing MainPage with a new NavigationPage that holds the login page drops the
                // current navigation stack. CleanUp runs before this replacement.
                Application.Current.MainPage = new NavigationPage(new MainLoginPage()) { BarBackgroundColor = Constants.BarBackgroundColor, BarTextColor = Constants.BarTextColor };
            }
            catch (Exception ex)
            {
                App.apc.PostException("MainProfilePage::Logout_Clicked:Exception " + ex.ToString());
            }

            App.apc.GA_TrackEvent(App.storeService.UserGuid, "Logout", App.platformInfo != null ? App.platformInfo.GetModel() + " (ver: " + App.platformInfo.GetVersion() + ")" : "unknown", "", 0);
        }

        private async void ChangeDetails_Clicked(object sender, EventArgs e)
        {
            // Passes on the login-origin flag with false as the second argument; unlike the other
            // handlers, this navigation is not wrapped in a try block.
            ProfilePage1 ViewPage = new ProfilePage1(m_bGoingFromLoginPage, false);
            await App.apc.PushAsync(Navigation, ViewPage);

            App.apc.GA_TrackEvent(App.storeService.UserGuid, "ChangeDetails", App.platformInfo != null ? App.platformInfo.GetModel() + " (ver: " + App.platformInfo.GetVersion() + ")" : "unknown", "", 0);
        }
    }
}
