/*
 * Shows a page that asks the server to reset the password for an email given by the caller, then
 * goes back one page once the request succeeds. A loading dialog covers the request, and any
 * failure is shown in an alert and reported through App.apc.PostException.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

using brivaria.ibdfighter.TxtResources;

namespace brivaria.ibdfighter
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ForgotPasswordPage : ContentPage
	{
		private string UserEmail = "";

		public ForgotPasswordPage(string email)
		{
			try
			{
				// Kept in a field because the click handler sends this address, not the label
				// text.
				UserEmail = email;

				InitializeComponent();
				GenerateNewPasswordButton.Clicked += GenerateNewPasswordButton_Clicked;

				label_email.Text = UserEmail;

				App.apc.GA_TrackScreen(ToString());
			}
			catch (Exception exc)
			{
				App.apc.PostException("ForgotPasswordPage::ForgotPasswordPage:Exception " + exc.ToString());
			}
		}

		async void GenerateNewPasswordButton_Clicked(object sender, EventArgs e)
		{
			try
			{
				// The using block disposes the loading dialog whether the reset request completes
				// or throws.
				using (UserDialogs.Instance.Loading(TxtResource.txt_processing))
				{
					await App.apc.PasswordResetAsync(UserEmail);
				}

				// Set only after the request succeeds and before PopAsync.
				App.apc.ForgottenPasswordProcessing = true;
				await Navigation.PopAsync();
			}

			catch (RestExceptionHandler re)
			{
				// When no template message is built, the alert falls back to the result text, or
				// to the raw HTTP response if the result is empty.
				string templateMessage = App.apc.BuildErrorMessage(re.Data["template"].ToString());
				if (templateMessage != "")
				{
					await DisplayAlert("Error", templateMessage, "OK");
				}
				else
				{
					await DisplayAlert("Error",
					(re.Data["result"].ToString().Length == 0 ? re.Data["httpResponse"].ToString() : re.Data["result"].ToString()),
					"OK");
				}
				App.apc.PostException("ForgotPasswordPage::GenerateNewPasswordButton_Clicked:RestExceptionHandler " + re.ToString() +
					";code:" + re.Data["code"]?.ToString() + ";result:" + re.Data["result"]?.ToString() +
					";httpStatusCode:" + re.Data["httpStatusCode"]?.ToString() + ";httpResponse:" + re.Data["httpResponse"]?.ToString());
			}

			catch (Exception ex)
			{
				await DisplayAlert("Error", TxtResource.txt_error_unable_to_process_request, "OK");
				App.apc.PostException("ForgotPasswordPage::GenerateNewPasswordButton_Clicked:Exception " + ex.ToString());
			}

		}
	}
}
