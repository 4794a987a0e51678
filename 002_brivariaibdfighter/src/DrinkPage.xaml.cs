/*
 * Logs a drink for a UserRecord. The constructor fills a drink picker from the database, shows
 * recent choices as tappable striped rows, and fills an amount picker in millilitres or in US
 * ounces, depending on the profile's units. Both the Send button and a tapped recent row end in
 * ProcessEntry. ProcessEntry writes the drink id and amount onto the record, saves the choice to
 * the recent history, posts the record and returns to the root of the main page's detail
 * navigation. Picker values and stored amounts are millilitres, and ounces appear only as display
 * text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using UnitsNet;
using brivaria.ibdfighter.Helper;
using static brivaria.ibdfighter.TxtResources.TxtResource;

namespace brivaria.ibdfighter
{
    public partial class DrinkPage : ContentPage
    {
        private UserRecord record;
        /// <summary>
        /// Index-aligned with AmountPicker items: each Value is millilitres and each Text is the
        /// label shown in the picker.
        /// </summary>
        private List<ConvUnit> ListVolume;
        /// <summary>
        /// Index-aligned with DrinkPicker items, so the picker's SelectedIndex selects the drink
        /// directly.
        /// </summary>
        private ObservableCollection<list_drink> ListDrink;

        public DrinkPage(UserRecord item)
        {
            try
            {
                record = item;

                InitializeComponent();
                ButtonSend.Clicked += ButtonSend_Clicked;

                ListDrink = new ObservableCollection<list_drink>(AppCore.Database.GetListDrink());
                // drink picker
                foreach (var item2 in ListDrink)
                {
                    DrinkPicker.Items.Add(item2.getText());
                }
                // An empty drink list is handled later, in OnAppearing.
                DrinkPicker.SelectedIndex = 0;

                // Row counter that gives each recent entry its grid row and alternates the stripe
                // style: odd rows get scaleColor2Style and even rows get scaleColor1Style.
                int i = 0;
                var lastList = App.apc.ReadLastActiveSelection("DrinkLastSelection", App.settings.HistoryLevel);
                if (lastList.Count == 0) { LastValues.IsVisible = false; }
                else
				{
                    foreach (var item3 in lastList)
                    {
                        // Stored amounts are millilitres, so ounce entries are converted back for
                        // display. For example, 240 ml becomes about 8.1 oz, which rounds to 8.
                        var text = (item3.Measure.Contains("oz")) ? string.Format("{0} {1} {2}", item3.Text, Math.Round(Volume.FromMilliliters(item3.Amount).UsOunces, 0).ToString(), item3.Measure) : string.Format("{0} {1} {2}", item3.Text, item3.Amount, item3.Measure);
                        StackLayout stackLayout = new StackLayout
                        {
                            Padding = new Thickness(20, 11, 0, 11),
                            Orientation = StackOrientation.Horizontal,
                            Children =
                            {
                                new Label { Text = text, VerticalOptions = LayoutOptions.Center, Style = (Style)Application.Current.Resources["labelParagraphStyle"] },
                            },
                            Spacing = 17,
                            Style = ((i%2)==1) ? (Style)Application.Current.Resources["scaleColor2Style"]: (Style)Application.Current.Resources["scaleColor1Style"],
                        };

                        var tap = new TapGestureRecognizer();
                        tap.Tapped += (s, e) =>
                        {
                            // Each row's handler captures its own history item, so tapping a row
                            // replays that exact entry.
                            ProcessEntry(item3.Id, item3.Amount, item3.Measure, item3.Text);
                        };
                        stackLayout.GestureRecognizers.Add(tap);

                        lastValuesGrid.Children.Add(stackLayout, 0, i);
                        i++;
                    }
                }

                ListVolume = new List<ConvUnit>();
                // volume picker
                if (App.profile.AppUnits == Units.Metric)
                {
                    // Gives 20 entries, from 50 to 1000 ml in steps of 50, so index 3 is 200 ml.
                    for (int volume = 50; volume < 1050; volume = volume + 50)
                    {
                        ConvUnit unit = new ConvUnit { Value = volume, Text = volume.ToString() };
                        ListVolume.Add(unit);
                        AmountPicker.Items.Add(unit.Text);
                    }
                }
                else
                {
                    // Gives 32 entries, from 1 to 32 oz, each stored as millilitres; 4 oz is
                    // stored as about 118.29 ml.
                    for (int volume = 1; volume < 33; volume++)
                    {
                        ConvUnit unit = new ConvUnit { Value = Volume.FromUsOunces(volume).Milliliters, Text = volume.ToString() };
                        ListVolume.Add(unit);
                        AmountPicker.Items.Add(unit.Text);
                    }
                }
                AmountPicker.SelectedIndex = 3; // 200 ml, 4 ounces

                if (App.profile.AppUnits == Units.Imperial)
                { label_unit.Text = txt_drink_amount_oz; }

                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (Exception e) { App.apc.PostException("DrinkPage::DrinkPage:Exception " + e.ToString()); }
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // If the database returned no drinks, there is nothing to choose, so the page
                // alerts the user and leaves.
                if (DrinkPicker.Items.Count == 0)
                {
                    await DisplayAlert("Error", txt_error_unable_to_get_lists, "OK");
                    await Navigation.PopToRootAsync();
                }
            }
            catch (Exception e) { App.apc.PostException("DrinkPage::OnAppearing:Exception " + e.ToString()); }
        }

        private void ButtonSend_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The millilitre value is converted to an int, so 4 oz (118.29 ml) is sent as 118.
                // The measure text chosen here is what the recent list later checks for "oz".
                ProcessEntry(ListDrink[DrinkPicker.SelectedIndex].item_id, System.Convert.ToInt32(ListVolume[AmountPicker.SelectedIndex].Value), App.profile.AppUnits==Units.Metric ? txt_drink_amount : txt_drink_amount_oz, ListDrink[DrinkPicker.SelectedIndex].getText());
            }
            catch (Exception ex) { App.apc.PostException("DrinkPage::ButtonSend_Clicked:Exception " + ex.ToString()); }
        }

        /// <summary>
        /// Shared by Send and by the recent rows. It marks the record as a drink event, records the
        /// choice in the history kept at App.settings.HistoryLevel, posts the record and closes the
        /// page.
        /// </summary>
        private void ProcessEntry(int itemId, int amount, string measure, string name)
        {
            record.DrinkEvent = true;
            record.DrinkId = itemId;
            record.DrinkAmount = amount;
            LastSelectionItem value = new LastSelectionItem() { Text = name, Id = itemId, Amount = amount, Measure = measure };
            App.apc.WriteLastActiveSelection("DrinkLastSelection", App.settings.HistoryLevel, value);

            // GoingFrom is set before the record is posted.
            App.apc.GoingFrom = Category.drink;
            App.apc.PostRecord(record, brivaria.ibdfighter.Helper.Category.drink);

            ((MainPage)Application.Current.MainPage).Detail.Navigation.PopToRootAsync();
            ((MainPage)Application.Current.MainPage).IsPresented = false;
        }
    }
}
