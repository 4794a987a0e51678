/*
 * Collects an email address and routes the user to the sign-in or registration flow depending on
 * whether the server already knows it. The Next button is enabled once any text is entered. On
 * Next, the address is format-checked locally, then checked remotely, and the matching page is
 * pushed with the address. The Terms and Privacy labels are wired to tap handlers in the
 * constructor, and both log an analytics event. Errors in the constructor and in Next are posted
 * through App.apc rather than rethrown.
 */
using System;
using System.Reflection;
using System.IO;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using brivaria.ibdfighter.TxtResources;
using Acr.UserDialogs;

namespace brivaria.ibdfighter
{
    public partial class EmailLoginPage : ContentPage
    {
        public EmailLoginPage()
        {
            try
            {
                InitializeComponent();

                //Manual component Events
                ButtonNext.Clicked += ButtonNext_Clicked;
                emailaddress.TextChanged += Emailaddress_TextChanged;

                var tapGestureTerms = new TapGestureRecognizer();
                tapGestureTerms.Tapped += Terms_Clicked;
                Terms.GestureRecognizers.Add(tapGestureTerms);

                var tapGesturePrivacy = new TapGestureRecognizer();
                tapGesturePrivacy.Tapped += Privacy_Clicked;
                Privacy.GestureRecognizers.Add(tapGesturePrivacy);

                //Analytics
                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (Exception ex)
            {
                App.apc.PostException("EmailLoginPage::EmailLoginPage:Exception " + ex.ToString());
            }
        }

        //Manual Component Code
        void Emailaddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only emptiness is checked here; the format is validated when Next is pressed.
            this.ButtonNext.IsEnabled = emailaddress.Text.Length > 0;
        }

        private void Terms_Clicked(object sender, EventArgs e)
        {
            var assembly = typeof(EmailLoginPage).GetTypeInfo().Assembly;
            // The name must match the embedded resource's full manifest name (default namespace
            // plus file name), or no stream is returned.
            Stream stream = assembly.GetManifestResourceStream("brivaria.ibdfighter.eula.txt");

            string text = "";
            using (var reader = new System.IO.StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }

            // The alert is not awaited, so the analytics event below is sent as soon as the alert
            // is shown.
            DisplayAlert(Constants.EULA_header, text, "OK");
            // The label is the device model and version, or "unknown" when platformInfo is null.
            App.apc.GA_TrackEvent(App.storeService.UserGuid, "MainLoginPage", App.platformInfo != null ? App.platformInfo.GetModel() + " (ver: " + App.platformInfo.GetVersion() + ")" : "unknown", "EULA", 0);
        }

        private void Privacy_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("https://www.healthapp.example/privacy-policy.html"));
            App.apc.GA_TrackEvent(App.storeService.UserGuid, "MainLoginPage", App.platformInfo != null ? App.platformInfo.GetModel() + " (ver: " + App.platformInfo.GetVersion() + ")" : "unknown", "PrivacyPolicy", 0);
        }

        async void ButtonNext_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (Regex.Match(emailaddress.Text, @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$").Success)
                {
                    bool success = false;
                    // Disposing the loading dialog at the end of the using block closes it before
                    // navigation, even if the check throws.
                    using (UserDialogs.Instance.Loading(TxtResource.txt_loading, null, null, true))
                    {
                        success = await App.apc.CheckEmailAsync(emailaddress.Text);
                    }
                    // A true result means the address is already registered.
                    if (success)
                        await App.apc.PushAsync(Navigation, new AlreadyRegisteredPage(emailaddress.Text));
                    else
                        await App.apc.PushAsync(Navigation, new NewRegistrationPage(emailaddress.Text));
                }
                else
                {
                    // Opacity is reset to 0 before showing the message, so FadeTo animates it in
                    // over 500 ms on every failed attempt.
                    EmailErrorMsg.Opacity = 0;
                    EmailErrorMsg.IsVisible = true;
                    await EmailErrorMsg.FadeTo(1, 500);
                }
            }
            catch (RestExceptionHandler re)
            {
                // An empty message means the template produced no text, so the raw result is shown
                // instead, or the HTTP response when the result is empty.
                string message = App.apc.BuildErrorMessage(re.Data["template"].ToString());
                if (message != "")
                {
                    await DisplayAlert("Error", message, "OK");
                }
                else
                {
                    await DisplayAlert("Error", re.Data["result"].ToString().Length == 0 ? re.Data["httpResponse"].ToString() : re.Data["result"].ToString(), "OK");
                }
                App.apc.PostException("EmailLoginPage::ButtonNext_Clicked:RestExceptionHandler " + re.ToString() + ";code:" + re.Data["code"] + ";result:" + re.Data["result"] + ";httpStatusCode:" + re.Data["httpStatusCode"] + ";httpResponse:" + re.Data["httpResponse"]);
            }
            catch (Exception ex)
            {
                // Any other failure shows a generic message while the full exception is logged.
                await DisplayAlert("Error", TxtResource.txt_error_unable_to_process_request, "OK");
                App.apc.PostException("EmailLoginPage::ButtonNext_Clicked:Exception " + ex.ToString());
            }
        }
    }
}
