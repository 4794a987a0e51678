/*
 * Lets a user set a new password, using the email and old password handed in by the previous step.
 * The Next button is enabled only while the new-password entry has text. Clicking it calls the
 * password-change service under a loading dialog, replaces the stored credentials with the guid
 * and secret it returns, confirms, and swaps the main detail page for the profile page. Service
 * errors appear inline as a fading message. Other failures get an alert, and both kinds are
 * reported through PostException.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Acr.UserDialogs;

using brivaria.ibdfighter.TxtResources;


namespace brivaria.ibdfighter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage2 : ContentPage
    {

	    /// <summary>
	    /// Sent alongside the new password so the service can check the change.
	    /// </summary>
	    private string oldPwd = "";
        private string UserEmail = "";

        public ChangePasswordPage2 (string email, string Pwd)
        {
            InitializeComponent();

            oldPwd = Pwd;
            UserEmail = email;

            ButtonNext.Clicked += ButtonNext_Clicked;
            entry_password.TextChanged += EntryPassword_TextChanged;

            App.apc.GA_TrackScreen(this.ToString());
        }

        void EntryPassword_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any text enables the button and an empty entry disables it again.
            ButtonNext.IsEnabled = entry_password.Text.Length > 0;
        }

        async void ShowErrorMsg(string aErrorMsg)
        {
            ErrorMsg.Text = aErrorMsg;

            // Resetting opacity first makes every error fade in over 1.5 seconds, even when the
            // panel is already showing.
            PasswordErrorMsg.Opacity = 0;
            PasswordErrorMsg.IsVisible = true;
            await PasswordErrorMsg.FadeTo(1, 1500);

        }

        async void ButtonNext_Clicked(object sender, EventArgs e)
        {
            try
            {
                ChangePasswordResponse resp = null;

                // The loading dialog is disposed when the using block ends, so it closes before
                // any alert, including when the call throws.
                using (UserDialogs.Instance.Loading(TxtResource.txt_processing))
                {
                    resp = await App.apc.ChangePasswordAsync(UserEmail, oldPwd, entry_password.Text);
                }

                if (App.storeService != null)
                {
                    // Deleting before saving leaves only the new guid and secret stored for this
                    // email.
                    App.storeService.DeleteCredentials();
                    App.storeService.SaveCredentials(resp.guid, resp.secret, UserEmail);
                }

                await DisplayAlert(TxtResource.txt_confirmation, TxtResource.txt_password_changed_ok, "OK");
                // return to main profile page
                ((MainPage)Application.Current.MainPage).Detail = new NavigationPage(new MainProfilePage(false))
                {
                    BarBackgroundColor = Constants.BarBackgroundColor,
                    BarTextColor = Constants.BarTextColor
                };
            }
            catch (RestExceptionHandler ex)
            {

                // template error
                string msg = App.apc.BuildErrorMessage(ex.Data["template"].ToString());
                // If no template message is built, the result text is shown, or the raw HTTP
                // response when the result is empty.
                if (msg != "")
                    ShowErrorMsg(msg);
                else
                {
                    msg = ex.Data["result"].ToString().Length == 0 ? ex.Data["httpResponse"].ToString() : ex.Data["result"].ToString();
                    ShowErrorMsg(msg);
                }

                App.apc.PostException($"ChangePasswordPage2::ButtonNext_Clicked:RestExceptionHandler {ex.ToString()};code:{ex.Data["code"]};result:{ex.Data["result"]};httpStatusCode:{ex.Data["httpStatusCode"]};httpResponse:{ex.Data["httpResponse"]}");
            }
            catch (Exception ex)
            {
                // Non-REST failures show a generic alert instead of the inline message.
                await DisplayAlert("Error", TxtResource.txt_error_unable_to_process_request, "OK");
                App.apc.PostException($"ChangePasswordPage2::ButtonNext_Clicked:Exception {ex.ToString()}");
            }
        }



    }
}
