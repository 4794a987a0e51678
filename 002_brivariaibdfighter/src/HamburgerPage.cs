/*
 * Builds the app's side menu: the constructor shows the stored user email and attaches a tap
 * recognizer to each menu row, all of which lead to private handlers. Every handler ends in
 * NavigateAsync, which closes the menu on phones, waits briefly on Android, and then either
 * replaces the detail area or pushes onto its navigation stack. The statistics and observations
 * handlers first await App.apc.CheckAndPurchase(false) behind a loading dialog. Its result then
 * chooses between the analysis page and the upsell page for the same mode.
 */
using System;

using Xamarin.Forms;

using brivaria.ibdfighter.Helper;
using brivaria.ibdfighter.TxtResources;
using Acr.UserDialogs;

namespace brivaria.ibdfighter
{
    public partial class HamburgerPage : ContentPage
    {
        public HamburgerPage()
        {
            InitializeComponent();

            // The email is read once, so the label keeps the value stored when this menu page was
            // built.
            labelUserEmail.Text = App.storeService.UserEmail;

            var MyProfileTapped = new TapGestureRecognizer();
            MyProfileTapped.Tapped += MyProfile_Clicked;
            // Both the email row and the myProfile row use MyProfile_Clicked, so either tap opens
            // the same profile page.
            stackLayoutlUserEmail.GestureRecognizers.Add(MyProfileTapped);

            var AddTapped = new TapGestureRecognizer();
            AddTapped.Tapped += AddRecord_Clicked;
            addRecord.GestureRecognizers.Add(AddTapped);

            var ListRecordsTapped = new TapGestureRecognizer();
            ListRecordsTapped.Tapped += ShowRecords_Clicked;
            showRecords.GestureRecognizers.Add(ListRecordsTapped);

            var StatisticsTapped = new TapGestureRecognizer();
            StatisticsTapped.Tapped += Statistics_Clicked;
            statistics.GestureRecognizers.Add(StatisticsTapped);

            var AnalysisTapped = new TapGestureRecognizer();
            AnalysisTapped.Tapped += Observations_Clicked;
            observations.GestureRecognizers.Add(AnalysisTapped);

            var aboutProjectTapped = new TapGestureRecognizer();
            aboutProjectTapped.Tapped += AboutProject_Clicked;
            aboutProject.GestureRecognizers.Add(aboutProjectTapped);

            var ProfileTapped = new TapGestureRecognizer();
            ProfileTapped.Tapped += MyProfile_Clicked;
            myProfile.GestureRecognizers.Add(ProfileTapped);

            var SettingsTapped = new TapGestureRecognizer();
            SettingsTapped.Tapped += Settings_Clicked;
            settings.GestureRecognizers.Add(SettingsTapped);

            // Records a screen view under the page's ToString() text each time a menu page is
            // constructed.
            App.apc.GA_TrackScreen(this.ToString());

        }

        private async void AddRecord_Clicked(object sender, EventArgs e)
        {
            await NavigateAsync(new HomePage());
        }

        private async void Statistics_Clicked(object sender, EventArgs e)
        {
            InAppBillingResponse book = null;
            // Disposing the loading dialog at the end of the using block hides it before any page
            // is opened.
            using (UserDialogs.Instance.Loading(TxtResource.txt_loading))
            {
                book = await App.apc.CheckAndPurchase(false);
            }

            // When value is true the analysis page opens in Statistics mode; when it is false the
            // upsell page opens, also passing Statistics.
            if (book.value)
            {
                await NavigateAsync(new AnalysisPage(Helper.AnalysisMode.Statistics));
            } else {
                await NavigateAsync(new UpsellPage(Helper.AnalysisMode.Statistics));
            }
        }

        private async void Observations_Clicked(object sender, EventArgs e)
        {
            InAppBillingResponse book = null;
            using (UserDialogs.Instance.Loading(TxtResource.txt_loading))
            {
                book = await App.apc.CheckAndPurchase(false);
            }

            // Same rule as the statistics handler, with Observations as the mode passed on.
            if (book.value)
            {
                await NavigateAsync(new AnalysisPage(Helper.AnalysisMode.Observations));
            } else {
                await NavigateAsync(new UpsellPage(Helper.AnalysisMode.Observations));
            }
        }

        private async void ShowRecords_Clicked(object sender, EventArgs e)
        {
            await NavigateAsync(new RecordListPage());
            
        }

        private async void AboutProject_Clicked(object sender, EventArgs e)
        {
            await NavigateAsync(new AboutPage());
            
        }

        private async void MyProfile_Clicked(object sender, EventArgs e)
        {
            await NavigateAsync(new MainProfilePage(false));
        }

        private async void Settings_Clicked(object sender, EventArgs e)
        {
            await NavigateAsync(new MainSettingsPage());
        }

        /// <summary>
        /// Shared by every handler; it reaches the shell by casting Application.Current.MainPage to
        /// MainPage.
        /// </summary>
        static async System.Threading.Tasks.Task NavigateAsync(ContentPage page)
        {
            // With no detail page yet there is no open menu to close, so closing and the delay are
            // both skipped.
            if (((MainPage)Application.Current.MainPage).Detail != null)
            {
                // On tablets the menu is left as it is; on other devices it is closed before
                // navigating.
                if (Device.Idiom != TargetIdiom.Tablet)
                    ((MainPage)Application.Current.MainPage).IsPresented = false;

                // HACK: Wait for the slide animation to complete
                if (Device.RuntimePlatform == Device.Android)
                    await System.Threading.Tasks.Task.Delay(300);
            }

            // Choosing HomePage swaps in a new NavigationPage root, which drops the old stack, so
            // adding a record starts fresh. Any other page is pushed, so back returns to the
            // previous detail page.
            if (page.GetType() == typeof(HomePage))
            {
                ((MainPage)Application.Current.MainPage).Detail = new NavigationPage(page)
                {
                    BarBackgroundColor = Constants.BarBackgroundColor,
                    BarTextColor = Constants.BarTextColor
                };
            }
            else
            {
                await App.apc.PushAsync(((MainPage)Application.Current.MainPage).Detail.Navigation, page);
            }
        }
    }
}
