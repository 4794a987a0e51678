/*
 * Hosts the app's master-detail shell, reports the screen to analytics each time it appears and
 * hides the master pane whenever the hamburger page disappears. When built with launch mode "1",
 * its first appearance pushes the observations analysis page onto the detail navigation stack.
 */
using System;

using Xamarin.Forms;

using Plugin.Settings;

namespace brivaria.ibdfighter
{
    public partial class MainPage : MasterDetailPage
    {
        string _launchmode = "0";
        public MainPage(string launchmode = "0")
        {
            InitializeComponent();
            _launchmode = launchmode;
            this.hamburgerPage.Disappearing += HamburgerPage_Disappearing;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            App.apc.GA_TrackScreen(this.ToString());

            // With launch mode "1" the analysis page is pushed once, on the first appearance.
            if(_launchmode == "1")
            {
                // Reset before the await, so that if OnAppearing runs again, even while the push
                // is still pending, it sees "0" and does not push a second page.
                _launchmode = "0";
                await App.apc.PushAsync(this.Detail.Navigation, new AnalysisPage(Helper.AnalysisMode.Observations));
                IsPresented = false;
            }
        }

        private void HamburgerPage_Disappearing(object sender, EventArgs e)
        {
            IsPresented = false;
        }

    }
}
