/*
 * Records a one-to-five sleep-quality score on a UserRecord and submits it with a single tap. The
 * constructor attaches a tap recognizer to each of the five scale views, and each recognizer calls
 * its own handler. A handler stores its fixed score in a field and calls Continue. Continue copies
 * that score into the record, posts the record under the sleep category and returns the detail
 * navigation to its root page.
 */
using System;
using brivaria.ibdfighter.Helper;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brivaria.ibdfighter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepPage : ContentPage
    {
        UserRecord record;
        /// <summary>
        /// Holds 0 until a tap, and each handler sets it before Continue reads it.
        /// </summary>
        int scale;

        public SleepPage(UserRecord item)
        {
            try
            {
                record = item;
                // Must run before Scale1 to Scale5 are used, because the XAML creates those named
                // views.
                InitializeComponent();

                TapGestureRecognizer scale1Tap = new TapGestureRecognizer();
                scale1Tap.Tapped += Scale1_Clicked;
                Scale1.GestureRecognizers.Add(scale1Tap);

                TapGestureRecognizer scale2Tap = new TapGestureRecognizer();
                scale2Tap.Tapped += Scale2_Clicked;
                Scale2.GestureRecognizers.Add(scale2Tap);

                TapGestureRecognizer scale3Tap = new TapGestureRecognizer();
                scale3Tap.Tapped += Scale3_Clicked;
                Scale3.GestureRecognizers.Add(scale3Tap);

                TapGestureRecognizer scale4Tap = new TapGestureRecognizer();
                scale4Tap.Tapped += Scale4_Clicked;
                Scale4.GestureRecognizers.Add(scale4Tap);

                TapGestureRecognizer scale5Tap = new TapGestureRecognizer();
                scale5Tap.Tapped += Scale5_Clicked;
                Scale5.GestureRecognizers.Add(scale5Tap);

                App.apc.GA_TrackScreen(this.ToString());
                return;
            }
            catch (Exception ex)
            {
                // The failure is reported but not rethrown, so the page is still built, possibly
                // with some scale views untappable.
                App.apc.PostException("SleepPage::SleepPage:Exception " + ex.ToString());
                return;
            }
        }

        void Continue()
        {
            // The record's fields are set before PostRecord so that the posted record carries the
            // chosen score.
            record.SleepEvent = true;
            record.SleepQuality = scale;
            App.apc.GoingFrom = brivaria.ibdfighter.Helper.Category.sleep;
            // The lines after this cast the app's main page to MainPage and reach it through its
            // Detail navigation.
            App.apc.PostRecord(record, brivaria.ibdfighter.Helper.Category.sleep);
            
            ((MainPage)Application.Current.MainPage).Detail.Navigation.PopToRootAsync();
            ((MainPage)Application.Current.MainPage).IsPresented = false;
        }

        /// <summary>
        /// For example, tapping Scale1 posts the record with SleepQuality set to 1.
        /// </summary>
        void Scale1_Clicked(object sender, EventArgs e)
        {
            scale = 1;
            Continue();
        }
        void Scale2_Clicked(object sender, EventArgs e)
        {
            scale = 2;
            Continue();
        }
        void Scale3_Clicked(object sender, EventArgs e)
        {
            scale = 3;
            Continue();
        }
        void Scale4_Clicked(object sender, EventArgs e)
        {
            scale = 4;
            Continue();
        }
        void Scale5_Clicked(object sender, EventArgs e)
        {
            scale = 5;
            Continue();
        }
    }
}
