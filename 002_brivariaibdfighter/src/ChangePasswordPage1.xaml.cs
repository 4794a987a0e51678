/*
 * Checks the current password with a login attempt for the stored email, and only on success opens
 * the second page with both values; failures show an alert and are reported.
 */
using System;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace brivaria.ibdfighter {
    public partial class ChangePasswordPage1 : ContentPage {

        /// <summary>
        /// Set only by the constructor; sent to the login check and to the next page.
        /// </summary>
        private string UserEmail = "";

        public ChangePasswordPage1(string email) {
            UserEmail = email;
            InitializeComponent();


            ButtonNext.Clicked += ButtonNext_Clicked;

            //GA
            App.apc.GA_TrackScreen(ToString());
        }

        async void ButtonNext_Clicked(object sender, EventArgs e) {
            try {
                // Disposing the loading dialog closes it whether the login returns or throws,
                // before any alert appears.
                using (UserDialogs.Instance.Loading(TxtResources.TxtResource.txt_processing)) {
                    await App.apc.LoginAttemptAsync(UserEmail, entry_password.Text);
                }
                await App.apc.PushAsync(Navigation, new ChangePasswordPage2(UserEmail, entry_password.Text));
            } catch (RestExceptionHandler re) {
                string errMsgLocalized = App.apc.BuildErrorMessage(re.Data["template"].ToString());
                // With no localized message, the raw result is shown, or the HTTP response when
                // the result is empty.
                if (errMsgLocalized != "") {
                    await DisplayAlert("Error", errMsgLocalized, "OK");
                } else {
                    await DisplayAlert("Error", re.Data["result"].ToString().Length == 0 ? re.Data["httpResponse"].ToString() : re.Data["result"].ToString(), "OK");
                }
                App.apc.PostException("ChangePasswordPage1::ButtonNext_Clicked:RestExceptionHandler " + re.ToString() + ";code:" + re.Data["code"]?.ToString() + ";result:" + re.Data["result"]?.ToString() + ";httpStatusCode:" + re.Data["httpStatusCode"]?.ToString() + ";httpResponse:" + re.Data["httpResponse"]?.ToString());
            } catch (Exception ex) {
                // Any other failure shows a generic localized message instead of its details.
                await DisplayAlert("Error", TxtResources.TxtResource.txt_error_unable_to_process_request, "OK");
                App.apc.PostException("ChangePasswordPage1::ButtonNext_Clicked:Exception " + ex.ToString());
            }
        }

    }
}
