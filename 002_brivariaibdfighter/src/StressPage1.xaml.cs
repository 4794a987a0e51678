/*
 * Builds a page that lists stressors from the database as tappable rows with alternating row
 * styles. Tapping a row marks the shared record as a stress event with that stressor's id, then
 * pushes StressPage2 with the same record. A separate idea box posts free text and swaps in an
 * animated thanks message. Exceptions in construction, sending and tapping are posted through
 * App.apc rather than thrown.
 */
using System;
using System.Collections.ObjectModel;

using Xamarin.Forms;


namespace brivaria.ibdfighter
{
    /// <summary>
    /// page to choose the stressor of a stress record
    /// </summary>
    public partial class StressPage1 : ContentPage
    {
        /// <summary>
        /// Received from the caller and handed on to StressPage2 as the same reference, so the
        /// stressor choice stays on that object.
        /// </summary>
        private UserRecord record;

        //Objects to render
        private ObservableCollection<list_stress> ListStress;

        public StressPage1(UserRecord item)
        {
            try
            {
                record = item;
                // Must run before SendIdea and mygrid are touched, since the XAML-named elements
                // are assigned here.
                InitializeComponent();

                //Register for events.
                SendIdea.Clicked += SendIdea_Clicked;
                
                //Now we build the list of Stress - based on records.

                //set the rolling bar
                int rolling_bar = 0;
                // rolling_bar is both the grid row and the style parity: row 0 gets
                // scaleColor1Style, row 1 scaleColor2Style, row 2 scaleColor1Style again.
                ListStress = new ObservableCollection<list_stress>(AppCore.Database.GetListStress());
                foreach (var item_listStress in ListStress)
                {

                    StackLayout itemStack = new StackLayout
                    {
                        Padding = new Thickness(20, 11, 0, 11),
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 17,
                        Style = rolling_bar % 2 == 1 ? (Style)Xamarin.Forms.Application.Current.Resources["scaleColor2Style"] : (Style)Xamarin.Forms.Application.Current.Resources["scaleColor1Style"],
                        Children =
                        {
                            new Label{ Text = item_listStress.getText(), VerticalOptions = LayoutOptions.Center, Style = (Style)Xamarin.Forms.Application.Current.Resources["labelParagraphStyle"] }

                        }
                    };

                    //Need to add tap event
                    //Assoicate with tap event, while maintaing placement.
                    var tapGestureRecognizer = new TapGestureRecognizer();
                    // The foreach variable is fresh per iteration in C#, so each row's handler
                    // passes its own item_id.
                    tapGestureRecognizer.Tapped += (s, e) =>
                    {
                        ProcessEntry(item_listStress.item_id);
                    };
                    itemStack.GestureRecognizers.Add(tapGestureRecognizer);

                    // If anything above throws, the remaining rows are not added and the catch
                    // posts the exception.
                    mygrid.Children.Add(itemStack, 0, rolling_bar);
                    rolling_bar++;
                }
                
                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (Exception e)
            {
                App.apc.PostException("StressPage1::StressPage1:Exception " + e.ToString());
            }
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            
        }


        async void SendIdea_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Null or empty text posts nothing, even though the button may have been enabled.
                if (IdeaEntry.Text != null && IdeaEntry.Text.Length > 0)
                {
                    //do the post to cloud
                    App.apc.PostComment("StressPage", IdeaEntry.Text);
                    Idea.IsVisible = false;
                    // Scale is reset to 0 before showing, so the message grows to full size over
                    // 500 ms.
                    IdeaThanks.Scale = 0;
                    IdeaThanks.IsVisible = true;
                    await IdeaThanks.ScaleTo(1, 500);
                }

            }
            catch (Exception e2)
            {
                App.apc.PostException("StressPage1::SendIdea_Clicked:Exception " + e2.ToString());
            }
        }

        /// <summary>
        /// Enables sending only while the entry holds at least one character.
        /// </summary>
        void OnIdeaTextChanged(object sender, EventArgs e)
        {
            //Verify we can save
            SendIdea.IsEnabled = IdeaEntry.Text.Length > 0;
        }


        async void ProcessEntry(int itemId)
        {
            try
            {
                // Both fields are set before navigation so StressPage2 receives them.
                record.StressEvent = true;
                record.StressId = itemId;

                await App.apc.PushAsync(Navigation, new StressPage2(record));

            }
            catch (Exception e)
            {
                App.apc.PostException("StressPage1::ProcessEntry:Exception " + e.ToString());

            }
        }






    }
}
