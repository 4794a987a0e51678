/*
 * Records a one-to-five rating from five tappable elements on a page built for a given UserRecord.
 * A tap sets the rating, and Continue writes it into the record's ToiletBlood field, posts the
 * record under the toilet category, and returns the main page's detail stack to its root with the
 * side menu closed. Exceptions in the constructor or in Continue are reported through
 * App.apc.PostException and not rethrown.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace brivaria.ibdfighter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToiletPage2 : ContentPage
    {
        UserRecord record;
        /// <summary>
        /// Stays 0 until a tap; every handler sets it before calling Continue.
        /// </summary>
        int scale = 0;

        public ToiletPage2(UserRecord item)
        {
            try
            {
                record = item;
                // Must run before the gesture wiring below, because it creates Scale1 through
                // Scale5.
                InitializeComponent();
                // Each command forwards a tap to its ScaleN_Clicked handler, with this page as the
                // sender.
                Scale1.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Xamarin.Forms.Command(() => Scale1_Clicked(this, new EventArgs()))
                });
                Scale2.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Xamarin.Forms.Command(() => Scale2_Clicked(this, new EventArgs()))
                });
                Scale3.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Xamarin.Forms.Command(() => Scale3_Clicked(this, new EventArgs()))
                });
                Scale4.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Xamarin.Forms.Command(() => Scale4_Clicked(this, new EventArgs()))
                });
                Scale5.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Xamarin.Forms.Command(() => Scale5_Clicked(this, new EventArgs()))
                });
                // Page tracking uses ToString(), which returns the type name unless it is
                // overridden.
                App.apc.GA_TrackScreen(ToString());

            }
            catch (Exception e)
            {
                App.apc.PostException("ToiletPage2::ToiletPage2:Exception " + e.ToString());

            }
        }

        void Continue()
        {
            try
            {
                // For example, tapping Scale3 sets scale to 3, so ToiletBlood becomes 3.
                this.record.ToiletBlood = scale;

                App.apc.GoingFrom = Helper.Category.toilet;
                App.apc.PostRecord(record, Helper.Category.toilet);
                ((MainPage)Application.Current.MainPage).Detail.Navigation.PopToRootAsync();
                ((MainPage)Application.Current.MainPage).IsPresented = false;
            }
            catch (Exception e)
            {
                App.apc.PostException("ToiletPage2::Continue:Exception " + e.ToString());

            }
        }

        /// <summary>
        /// The number each handler assigns is the stored rating: Scale1 gives 1, up through Scale5,
        /// which gives 5.
        /// </summary>
        void Scale1_Clicked(object sender, EventArgs e) { scale = 1; Continue(); }
        void Scale2_Clicked(object sender, EventArgs e) { scale = 2; Continue(); }
        void Scale3_Clicked(object sender, EventArgs e) { scale = 3; Continue(); }
        void Scale4_Clicked(object sender, EventArgs e) { scale = 4; Continue(); }
        void Scale5_Clicked(object sender, EventArgs e) { scale = 5; Continue(); }
    }
}
