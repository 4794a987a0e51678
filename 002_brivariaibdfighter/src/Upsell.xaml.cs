/*
 * Shows a stored HTML upsell page and handles its two buttons. The constructor loads the latest
 * web content for a platform-specific template into the web view. "Later" returns the detail
 * navigation to its root. "Subscribe" runs the purchase check twice and, on success, replaces this
 * page with AnalysisPage. Both buttons log an analytics event.
 */
using System;
using Xamarin.Forms;
using brivaria.ibdfighter.Helper;
using Acr.UserDialogs;

namespace brivaria.ibdfighter
{
    public partial class UpsellPage : ContentPage
    {
        /// <summary>
        /// Kept so that a successful purchase can open AnalysisPage in the mode this page was
        /// created with.
        /// </summary>
        AnalysisMode _mode;
        public UpsellPage(AnalysisMode mode)
        {
            _mode = mode;
            InitializeComponent();
            Subscribe.Clicked += Subscribe_Clicked;
            Later.Clicked += Later_Clicked;

            // iOS uses its own template name, and that name chooses which stored content is loaded
            // and pruned.
            string tplname = "upsell";
            if (Device.RuntimePlatform == Device.iOS)
            {
                tplname = "upsellios";
            }
            user_webcontent ucont = AppCore.Database.GetLastUserWebcontent(tplname);
            // If no content is stored, the web view keeps whatever source the XAML gave it.
            if (ucont != null)
            {
                AppCore.Database.DeleteUnusedData(ucont.record_id, tplname);

                var source = new HtmlWebViewSource();
                source.Html = ucont.body;
                browser.Source = source;
            }
            App.apc.GA_TrackScreen(this.ToString());
        }

        private void Later_Clicked(object sender, EventArgs e)
        {
            ((MainPage)Xamarin.Forms.Application.Current.MainPage).Detail.Navigation.PopToRootAsync();
            ((MainPage)Xamarin.Forms.Application.Current.MainPage).IsPresented = false;

            // For example, this gives "model (ver: version)", or "unknown" when no platform info
            // exists.
            string platformversion = App.platformInfo != null ? App.platformInfo.GetModel() + " (ver: " + App.platformInfo.GetVersion() + ")" : "unknown";
            App.apc.GA_TrackEvent(App.storeService.UserGuid, "Subscribe", platformversion, "Later", 0);
        }

        async void Subscribe_Clicked(object sender, EventArgs e)
        {
            InAppBillingResponse ret;
            // Disposing the dialog at the end of the using block hides the loading overlay once
            // the await finishes.
            using (var dlg = UserDialogs.Instance.Loading(TxtResources.TxtResource.txt_loading))
            {
                ret = await App.apc.CheckAndPurchase(true);
            }

            if (ret.message != "")
            {
                await DisplayAlert("Error", ret.message, "OK");
            }

            using (var dlg = UserDialogs.Instance.Loading(TxtResources.TxtResource.txt_loading))
            {
                // Only this second call's result decides navigation and the logged outcome.
                ret = await App.apc.CheckAndPurchase(false);
            }
            if (ret.value)
            {
                // Popping first means AnalysisPage takes this page's place on the stack.
                await Navigation.PopAsync();
                await App.apc.PushAsync(((MainPage)Xamarin.Forms.Application.Current.MainPage).Detail.Navigation, new AnalysisPage(_mode));
            }

            // Success logs "Now;Processed", and failure with message "x" logs
            // "Now;NotProcessed;x".
            string text = "Now;";
            if (ret.value)
            {
                text += "Processed";
            }
            else
            {
                text += "NotProcessed;" + ret.message;
            }
            string platformversion = App.platformInfo != null ? App.platformInfo.GetModel() + " (ver: " + App.platformInfo.GetVersion() + ")" : "unknown";
            App.apc.GA_TrackEvent(App.storeService.UserGuid, "Subscribe", platformversion, text, 0);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
