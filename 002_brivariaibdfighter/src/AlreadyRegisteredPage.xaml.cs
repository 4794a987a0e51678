/*
 * Handles sign-in for a user whose email is already known. The password field enables the Next
 * button, and a successful login stores the returned credentials, pulls the profile and record
 * tables, and syncs the list tables under one progress dialog before opening ProfilePage1. A tap
 * on the forgot-password label pushes ForgotPasswordPage with the same email. When the page
 * appears while App.apc.ForgottenPasswordProcessing is set, it fades in a confirmation message and
 * clears the flag. REST failures are shown inline through ShowErrorMsg, and other failures are
 * shown in an alert.
 */
using Acr.UserDialogs;
using System;
using System.Threading.Tasks;
using brivaria.ibdfighter.Helper;
using brivaria.ibdfighter.TxtResources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brivaria.ibdfighter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlreadyRegisteredPage : ContentPage
    {
        /// <summary>
        /// The email passed to the constructor, used for the login call, for saving credentials and
        /// for the forgot-password page.
        /// </summary>
        private string UserEmail = "";
        public AlreadyRegisteredPage(string email)
        {
            try
            {
                UserEmail = email;
                InitializeComponent();
                // Handlers are attached after InitializeComponent, because the named controls
                // exist only once the XAML has loaded.
                ButtonNext.Clicked += ButtonNext_Clicked;
                entry_password.TextChanged += Entry_password_TextChanged;

                var tgr = new TapGestureRecognizer();
                tgr.Tapped += Tgr_Tapped;
                forgotpassword.GestureRecognizers.Add(tgr);

                App.apc.GA_TrackScreen(this.ToString());

            }
            catch (System.Exception except)
            {
                App.apc.PostException("AlreadyRegisteredPage::AlreadyRegisteredPage:Exception " + except.ToString());
            }
        }
        private void Entry_password_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Next is enabled only while the password has at least one character; typing "a"
            // enables it and deleting back to empty disables it.
            ButtonNext.IsEnabled = (entry_password.Text.Length > 0) ? true: false;
        }
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                if (App.apc.ForgottenPasswordProcessing)
                {
                    ShowConfirmationMsg();
                }

            }
            catch (System.Exception except)
            {
                App.apc.PostException("AlreadyRegisteredPage::OnAppearing:Exception " + except.ToString());
            }
            finally
            {
                // The flag is cleared in finally, so it is reset even if showing the message
                // throws, and a later appearance shows nothing unless the flag is set again.
                App.apc.ForgottenPasswordProcessing = false;
            }
        }
        private async void ShowConfirmationMsg()
        {
            AlreadyRegisteredIntro.IsVisible = false;
            PasswordErrorMsg.IsVisible = false;
            // Opacity is zeroed before the message is made visible so that FadeTo animates it from
            // invisible to fully opaque over 1500 ms.
            ForgottenPasswordConfirmationMsg.Opacity = 0;
            ForgottenPasswordConfirmationMsg.IsVisible = true;
            ConfirmMsgArrow.IsVisible = true;
            await ForgottenPasswordConfirmationMsg.FadeTo(1, 1500);
        }
        private async void ShowErrorMsg(string aErrorMsg)
        {
            // If the confirmation message is already showing, its arrow is hidden and the error
            // gets 20 units of top padding to set it apart.
            if (ForgottenPasswordConfirmationMsg.IsVisible)
            {
                ConfirmMsgArrow.IsVisible = false;
                PasswordErrorMsg.Padding= new Thickness(0, 20, 0, 0);
            }
            ErrorMsg.Text = aErrorMsg;
            PasswordErrorMsg.Opacity = 0;
            PasswordErrorMsg.IsVisible = true;
            await PasswordErrorMsg.FadeTo(1, 1500);
        }
        private async void Tgr_Tapped(object sender, EventArgs e)
        {
            await App.apc.PushAsync(this.Navigation, new ForgotPasswordPage(UserEmail));
        }
        private async void ButtonNext_Clicked(object sender, EventArgs e)
        {
            IProgressDialog dlg;
            bool bRunTimer = true;
            try
            {
                LoginAttemptResponse LoginResponse = null;

                using (dlg = UserDialogs.Instance.Progress(TxtResource.txt_processing))
                {
                    // Every second the tick adds 1 to the progress while bRunTimer is true,
                    // marshalled to the main thread; after 5 seconds of waiting the bar reads 5%.
                    // Returning false ends the timer.
                    Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                    {
                        if (bRunTimer)
                        {
                            Device.BeginInvokeOnMainThread(() => { dlg.PercentComplete += 1; });
                        }
                        return bRunTimer; // True = Repeat again, False = Stop the timer
                    });

                    LoginResponse = await App.apc.LoginAttemptAsync(UserEmail, entry_password.Text);

                    // CleanUp runs and the credentials are saved only when a store service exists.
                    if (App.storeService != null)
                    {
                        App.apc.CleanUp();
                        App.storeService.SaveCredentials(LoginResponse.guid, LoginResponse.secret, UserEmail);
                    }

                    // A profile failure is logged without aborting the login. The context is saved
                    // either way, keeping the sequence value returned by the fetch.
                    try
                    {
                        App.context.getseq_user_profile = await App.apc.GetTableContentAsync<user_profile>("user_profile", App.context.getseq_user_profile);
                        // The most recent stored profile, if any, is loaded into App.profile from
                        // its JSON.
                        user_profile up1 = AppCore.Database.GetLastUserProfile();

                        if (up1 != null)
                        {
                            App.profile.Load(up1.json);
                        }
                    }
                    catch (Exception exUP)
                    {
                        App.apc.PostException("AlreadyRegisteredPage::ButtonNext_Clicked:Profile process " + exUP.ToString());
                    }
                    finally
                    {
                        App.context.Save();
                    }

                    try
                    {
                        App.context.getseq_user_record = await App.apc.GetTableContentAsync2<user_record>("user_record", App.context.getseq_user_record);
                    }
                    catch (Exception exNR)
                    {
                        App.apc.PostException("AlreadyRegisteredPage::ButtonNext_Clicked:UserRecords process " + exNR.ToString());
                    }
                    finally
                    {
                        App.context.Save();
                    }

                    // sync other tables
                    bRunTimer = false;
                    // Once bRunTimer is false, the next tick adds nothing and stops the timer. The
                    // pause equals one tick interval.
                    await Task.Delay(1000);
                    // The same dialog is passed in so the table sync reports progress on it.
                    await App.apc.SyncListTables(dlg);

                    // The bar is set to full and held for 250 ms before the using block disposes
                    // the dialog.
                    dlg.PercentComplete = 100;
                    await Task.Delay(250);
                }

                // Navigation happens outside the using block, so the progress dialog is gone
                // before the next page opens.
                await App.apc.PushAsync(this.Navigation, new ProfilePage1(true, false));
            }
            catch (RestExceptionHandler repex)
            {
                // Check for a template validation error message, if none then get string result or httpstatescode
                // Template validation error message is more specific and so desplay this in preference to others
                string validateMessage = App.apc.BuildErrorMessage(repex.Data["template"].ToString());
                // Fallback order: the template message if it is non-empty, else result, else
                // httpResponse. With an empty template and result and an httpResponse of
                // "Unauthorized", the user sees "Unauthorized".
                if (validateMessage != "")
                {
                    ShowErrorMsg(validateMessage);
                }
                else
                {
                    validateMessage = (repex.Data["result"].ToString().Length == 0) ? repex.Data["httpResponse"].ToString() : repex.Data["result"].ToString();
                    ShowErrorMsg(validateMessage);
                }

                // The ?. operators turn a null entry into an empty string in the log text.
                App.apc.PostException("AlreadyRegisteredPage::ButtonNext_Clicked:RestExceptionHandler " + repex.ToString() +
                                        ";code:" + repex.Data["code"]?.ToString() +
                                        ";result:" + repex.Data["result"]?.ToString() +
                                        ";httpStatusCode:" + repex.Data["httpStatusCode"]?.ToString() +
                                        ";httpResponse:" + repex.Data["httpResponse"]?.ToString());

            }
            catch (System.Exception except)
            {
                // Any non-REST failure gets a generic alert rather than the inline message.
                await DisplayAlert("Error", TxtResource.txt_error_unable_to_process_request, "OK");
                App.apc.PostException("AlreadyRegisteredPage::ButtonNext_Clicked:Exception " + except.ToString());
            }
            finally
            {
                // A failed attempt stops the timer too.
                bRunTimer = false;
            }
        }
    }
}
