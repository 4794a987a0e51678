/*
 * Shows the latest stored web content for the chosen analysis mode in the page's web view, then
 * logs a screen view tagged with that mode. The mode is mapped to a report key, which is used both
 * to look up the newest record and, with that record's id, in the DeleteUnusedData call before the
 * HTML is shown.
 */
using brivaria.ibdfighter.Helper;
using brivaria.ibdfighter.TxtResources;
using Xamarin.Forms;

namespace brivaria.ibdfighter
{
    public partial class AnalysisPage : ContentPage
    {
        public AnalysisMode _mode;

        public AnalysisPage(AnalysisMode mode)
        {
            _mode = mode;
            InitializeComponent();

            string reports = "";
            // Only Statistics and Observations set a key; any other mode keeps the initial empty
            // string.
            if (_mode == AnalysisMode.Statistics) {
                reports = "statistics";
            } else if (_mode == AnalysisMode.Observations) {
                reports = "observations";
            }

            user_webcontent user_webcontent = AppCore.Database.GetLastUserWebcontent(reports);
            // When no record is found, this constructor leaves the web view's source unset.
            if (user_webcontent != null) 
            {
                AppCore.Database.DeleteUnusedData(user_webcontent.record_id, reports);
                browser.Source = new HtmlWebViewSource
                {
                    Html = user_webcontent.body
                };
            }

            // log
            App.apc.GA_TrackScreen(this.ToString() + "#" + _mode.ToString());
        }

        void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {

        }

        void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {

        }
    }
}
