using brivaria.ibdfighter.Helper;
using Xamarin.Forms;

namespace brivaria.ibdfighter
{
    /// <summary>
    /// The page used to record the mood as a scale 0-5
    /// </summary>
    public partial class MoodPage : ContentPage
    {
        /// <summary>
        /// The record passed in by the caller is modified in place by Continue, so the caller's
        /// instance carries the mood flags after a tap.
        /// </summary>
        UserRecord record;
        /// <summary>
        /// Holds the last tapped level and defaults to 0 until a handler sets it.
        /// </summary>
        int scale;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="item">the incoming record to add to</param>
        public MoodPage(UserRecord item)
        {
            // An exception here is only reported; the page is still created and returned to the
            // caller.
            try
            {
                // The record is stored before InitializeComponent so that it is set even if
                // building the page throws; the catch below would then leave a page with no tap
                // handlers wired.
                record = item;
                InitializeComponent();

                // connect the events up
                TapGestureRecognizer tgr1 = new TapGestureRecognizer();
                tgr1.Tapped += this.Scale1_Clicked;
                Scale1.GestureRecognizers.Add(tgr1);
                TapGestureRecognizer tgr2 = new TapGestureRecognizer();
                tgr2.Tapped += this.Scale2_Clicked;
                Scale2.GestureRecognizers.Add(tgr2);
                TapGestureRecognizer tgr3 = new TapGestureRecognizer();
                tgr3.Tapped += this.Scale3_Clicked;
                Scale3.GestureRecognizers.Add(tgr3);
                TapGestureRecognizer tgr4 = new TapGestureRecognizer();
                tgr4.Tapped += this.Scale4_Clicked;
                Scale4.GestureRecognizers.Add(tgr4);
                TapGestureRecognizer tgr5 = new TapGestureRecognizer();
                tgr5.Tapped += this.Scale5_Clicked;
                Scale5.GestureRecognizers.Add(tgr5);
                TapGestureRecognizer tgr0 = new TapGestureRecognizer();
                tgr0.Tapped += this.Scale0_Clicked;
                Scale0.GestureRecognizers.Add(tgr0);
                // The screen is tracked only after every gesture recognizer is attached, so an
                // exception while wiring the taps skips the analytics call as well.
                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (System.Exception ex)
            {
                // post the exception
                App.apc.PostException("MoodPage::MoodPage:Exception " + ex.ToString());
            }
        }

        /// <summary>
        /// inner method to do the actual work. this is called after all the
        /// human interface work is done and the current scale property is set
        /// </summary>
        void Continue()
        {
            // Any exception in posting or navigation is reported and swallowed, so the page may
            // stay open and a second tap would post the record again.
            try
            { 
                // we always and only set MoodEvent here
                record.MoodEvent = true;
                // scale is only set by the Scale0-5 tap handlers before Continue runs, so the
                // stored level is always an integer in 0-5; a new level needs its own handler and
                // gesture recognizer.
                record.MoodLevel = scale;

                // we want to know when closing this page where we came from
                App.apc.GoingFrom = Category.mood;

                // set the record
                App.apc.PostRecord(record, Category.mood);

                // we are done here, close up shop
                (Application.Current.MainPage as MainPage).Detail.Navigation.PopToRootAsync();
                (Application.Current.MainPage as MainPage).IsPresented = false;
            }
            catch (System.Exception ex)
            {
                // post the exception
                App.apc.PostException("MoodPage::Continue:Exception " + ex.ToString());
            }
        }

        /// <summary>
        /// event handler for mood scale change
        /// </summary>
        /// <param name="sender">the sender of hte event, ignored</param>
        /// <param name="e">should be an EventArgs, ignored</param>
        void Scale1_Clicked(object sender, System.EventArgs e)
        {
            // Each handler sets the level first because Continue reads the field rather than
            // taking a parameter.
            scale = 1;
            Continue();
        }

        /// <summary>
        /// event handler for mood scale change
        /// </summary>
        /// <param name="sender">the sender of hte event, ignored</param>
        /// <param name="e">should be an EventArgs, ignored</param>
        void Scale2_Clicked(object sender, System.EventArgs e)
        {
            scale = 2;
            Continue();
        }

        /// <summary>
        /// event handler for mood scale change
        /// </summary>
        /// <param name="sender">the sender of hte event, ignored</param>
        /// <param name="e">should be an EventArgs, ignored</param>
        void Scale3_Clicked(object sender, System.EventArgs e)
        {
            scale = 3;
            Continue();
        }

        /// <summary>
        /// event handler for mood scale change
        /// </summary>
        /// <param name="sender">the sender of hte event, ignored</param>
        /// <param name="e">should be an EventArgs, ignored</param>
        void Scale4_Clicked(object sender, System.EventArgs e)
        {
            scale = 4;
            Continue();
        }

        /// <summary>
        /// event handler for mood scale change
        /// </summary>
        /// <param name="sender">the sender of hte event, ignored</param>
        /// <param name="e">should be an EventArgs, ignored</param>
        void Scale5_Clicked(object sender, System.EventArgs e)
        {
            scale = 5;
            Continue();
        }

        /// <summary>
        /// event handler for mood scale change
        /// </summary>
        /// <param name="sender">the sender of hte event, ignored</param>
        /// <param name="e">should be an EventArgs, ignored</param>
        void Scale0_Clicked(object sender, System.EventArgs e)
        {
            scale = 0;
            Continue();
        }
    }
}
