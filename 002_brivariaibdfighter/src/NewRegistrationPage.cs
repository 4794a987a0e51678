/*
 * Registers a new account for an email passed in from the previous page, using a password typed
 * here. On Next it sends the registration, saves the returned guid and secret with the email,
 * syncs the list tables under a progress dialog, then opens the profile page. The Next button is
 * enabled only while the password entry holds text. Server errors are shown inline with a fade-in,
 * and other errors in an alert; both kinds are also reported through PostException.
 */
using System;
using Xamarin.Forms;
using UnitsNet;
using Acr.UserDialogs;
using brivaria.ibdfighter.TxtResources;

namespace brivaria.ibdfighter
{
	public partial class NewRegistrationPage : ContentPage
	{
        /// <summary>
        /// Set once by the constructor; it is sent with the registration and stored with the saved
        /// credentials.
        /// </summary>
        string UserEmail = "";
		public NewRegistrationPage(string email)
		{
            // Any failure here is reported rather than thrown, so the page can still open with its
            // handlers unwired.
            try
            {
                UserEmail = email;
                InitializeComponent();
                ButtonNext.Clicked += ButtonNext_Clicked;


                entry_password.TextChanged += Entry_password_TextChanged;

                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (Exception exc)
            {
                App.apc.PostException("NewRegistrationPage::NewRegistrationPage:Exception " + exc.ToString());
            }

           
		}

        private void Entry_password_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty password disables Next, so a cleared field cannot be submitted.
            ButtonNext.IsEnabled = entry_password.Text.Length > 0;
        }


        private async void ShowErrorMsg(string aErrorMsg)
        {
            ErrorMsg.Text = aErrorMsg;

            // Opacity is reset before showing so that each error fades in from transparent over
            // 1.5 seconds.
            PasswordErrorMsg.Opacity = 0;
            PasswordErrorMsg.IsVisible = true;

            await PasswordErrorMsg.FadeTo(1, 1500);
        }

        async void ButtonNext_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The progress dialog closes when this block ends, also when an exception is
                // thrown, so it is gone before navigation or any error display.
                using (var dlg = UserDialogs.Instance.Progress(TxtResource.txt_processing))
                {
                    var answer = await App.apc.ProcessRegistration(UserEmail, entry_password.Text);

                    //Save in repo
                    if (App.storeService != null)
                    {
                        // Credentials are cleared and saved only when a store service exists, but
                        // syncing runs either way.
                        App.apc.CleanUp();
                        App.storeService.SaveCredentials(answer.guid, answer.secret, UserEmail);
                    }

                    //Perform general syncing
                    await App.apc.SyncListTables(dlg);
                }

                await App.apc.PushAsync(Navigation, new ProfilePage1(true, true));
            }
            catch (RestExceptionHandler restexc)
            {
                //Build error message 
                string ErrorMessage = App.apc.BuildErrorMessage(restexc.Data["template"].ToString());

                // A non-empty template message wins; otherwise the result text is shown, or the
                // raw httpResponse when the result is empty.
                if (ErrorMessage != "")
                {
                    ShowErrorMsg(ErrorMessage);
                }
                else
                {
                    ErrorMessage = restexc.Data["result"].ToString().Length == 0 ? restexc.Data["httpResponse"].ToString() : restexc.Data["result"].ToString();
                    ShowErrorMsg(ErrorMessage);
                }

                App.apc.PostException("NewRegistrationPage::ButtonNext_Clicked:RestExceptionHandler " + restexc.ToString() + ";code:" + restexc.Data["code"] + ";result:" + restexc.Data["result"] + ";httpStatusCode:" + restexc.Data["httpStatusCode"] + ";httpResponse:" + restexc.Data["httpResponse"]);
            }
            catch (System.Exception exc)
            {
                await DisplayAlert("Error", TxtResource.txt_error_unable_to_process_request, "OK");
                App.apc.PostException("NewRegistrationPage::ButtonNext_Clicked:Exception " + exc.ToString());
            }
        }
    }
}
