/*
 * Builds a login screen with the navigation bar hidden and pushes an email login page when the
 * email button is clicked. The Google and Facebook handlers only show a "Not available yet" alert.
 * Constructor failures are posted through App.apc rather than thrown.
 */
using System;
using Xamarin.Forms;
using System.Net.Http;

using Xamarin.Forms.Xaml;

namespace brivaria.ibdfighter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainLoginPage : ContentPage
    {
        public MainLoginPage()
        {
            // Exceptions are reported instead of propagating, so the page is still created, though
            // it may be only partly set up.
            try
            {
                InitializeComponent();

                NavigationPage.SetHasNavigationBar(this, false);

                // This must follow InitializeComponent, which creates EmailSignIn.
                EmailSignIn.Clicked += EmailSignIn_Clicked;

                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (Exception exc)
            {
                App.apc.PostException("MainLoginPage::MainLoginPage:Exception " + exc.ToString());
            }
        }

        private void GoogleSignIn_Clicked(object sender, EventArgs e)
        {
            DisplayAlert("Log in with Google", "Not available yet", "OK");
        }

        private void FacebookSignIn_Clicked(object sender, EventArgs e)
        {
            DisplayAlert("Log in with Facebook", "Not available yet", "OK");
        }

        async void EmailSignIn_Clicked(object sender, EventArgs e)
        {
            await App.apc.PushAsync(this.Navigation, new EmailLoginPage());
        }
    }
}
