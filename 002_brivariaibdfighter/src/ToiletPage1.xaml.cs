/*
 * Lets the user rate consistency on a five-point scale by tapping one of five views. The
 * constructor wires a tap handler to each view. Each handler sets the shared scale field and calls
 * Continue, which copies that value into the record and opens ToiletPage2 with it.
 */
using System;
using brivaria.ibdfighter.TxtResources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brivaria.ibdfighter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToiletPage1 : ContentPage
    {
        /// <summary>
        /// The record passed in is handed on to ToiletPage2 after Continue sets two of its fields.
        /// </summary>
        UserRecord record;
        /// <summary>
        /// Holds the last tapped value, 1 to 5; it is 0 until a tap occurs.
        /// </summary>
        int scale;
        public ToiletPage1(UserRecord item)
        {
            try
            {
                record = item;
                // Must run before the Scale1 to Scale5 views are used, because the XAML loader
                // creates them here.
                InitializeComponent();
                var tap1 = new TapGestureRecognizer();
                tap1.Tapped += Scale1_Clicked;
                Scale1.GestureRecognizers.Add(tap1);
                var tap2 = new TapGestureRecognizer();
                tap2.Tapped += Scale2_Clicked;
                Scale2.GestureRecognizers.Add(tap2);
                var tap3 = new TapGestureRecognizer();
                tap3.Tapped += Scale3_Clicked;
                Scale3.GestureRecognizers.Add(tap3);
                var tap4 = new TapGestureRecognizer();
                tap4.Tapped += Scale4_Clicked;
                Scale4.GestureRecognizers.Add(tap4);
                var tap5 = new TapGestureRecognizer();
                tap5.Tapped += Scale5_Clicked;
                Scale5.GestureRecognizers.Add(tap5);

                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (Exception ex)
            {
                // Setup errors are reported instead of thrown, so the page can open with only some
                // views tappable.
                App.apc.PostException("ToiletPage1::ToiletPage1:Exception " + ex.ToString());
            }
        }

        async void Continue()
        {
            record.ToiletEvent = true;
            // Scale is always set just before this call, so tapping Scale3 stores 3.
            record.ToiletConsistence = scale;
            await App.apc.PushAsync(Navigation, new ToiletPage2(record));
        }

        void Scale1_Clicked(System.Object sender, System.EventArgs e)
        {
            scale = 1;
            Continue();
        }
        void Scale2_Clicked(System.Object sender, System.EventArgs e)
        {
            scale = 2;
            Continue();

        }
        void Scale3_Clicked(System.Object sender, System.EventArgs e)
        {
            scale = 3;
            Continue();
        }

        void Scale4_Clicked(System.Object sender, System.EventArgs e)
        {
            scale = 4;
            Continue();
        }
        void Scale5_Clicked(System.Object sender, System.EventArgs e)
        {
            scale = 5;
            Continue();
        }
    }
}
