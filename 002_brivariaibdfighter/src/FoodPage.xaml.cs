/*
 * Lets the user pick a food for a UserRecord in one of three ways: from a list of recent
 * selections, through a recipe search, or by adding a new food. The constructor builds the history
 * rows from stored selections and wires up the search entry, search button and add link. A search
 * routes to one of three pages depending on how many recipes come back, and each of those pages
 * receives the same record. Tapping a history row goes through ProcessEntry, which fills in the
 * record's food fields, writes the choice back to history, posts the record and returns to the
 * root page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Acr.UserDialogs;

using brivaria.ibdfighter.Helper;
using brivaria.ibdfighter.TxtResources;

namespace brivaria.ibdfighter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoodPage : ContentPage
    {
        /// <summary>
        /// Shared with every page pushed from here, and changed directly by ProcessEntry.
        /// </summary>
        private UserRecord record;

        public FoodPage(UserRecord item)
        {

            try
            {
                record = item;

                InitializeComponent();

                TapGestureRecognizer _tapGestureAddNewFood = new TapGestureRecognizer();
                _tapGestureAddNewFood.Tapped += AddNewFood_Clicked;
                linkAddNewFood.GestureRecognizers.Add(_tapGestureAddNewFood);

                ButtonSearch.Clicked += ButtonSearch_Clicked;

                int index = 0;
                // Read with the same key and HistoryLevel that ProcessEntry writes with, so a
                // tapped row reappears in this list next time.
                var selections = App.apc.ReadLastActiveSelection("FoodLastSelection", App.settings.HistoryLevel);
                if (selections.Count == 0)
                {
                    LastValues.IsVisible = false;
                }
                else
                {
                    foreach (var item_ in selections)
                    {
                        // Rows alternate styles by index: row 0 uses scaleColor1Style, row 1 uses
                        // scaleColor2Style, row 2 uses scaleColor1Style again. Each row goes in
                        // column 0 at row index.
                        var sectionStack = new StackLayout
                        {
                            Padding = new Thickness(20, 11, 0, 11),
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 17,
                            Style = (index % 2 == 1) ? (Style)Application.Current.Resources["scaleColor2Style"] : (Style)Application.Current.Resources["scaleColor1Style"],
                            Children = { new Label { Text = item_.FullText, VerticalOptions = LayoutOptions.Center, Style = (Style)Application.Current.Resources["labelParagraphStyle"] } }
                        };
                        var _tapGestureHistItem = new TapGestureRecognizer();
                        // The foreach variable is fresh on each iteration, so each row's handler
                        // passes its own Id and Text rather than those of the last item.
                        _tapGestureHistItem.Tapped += (s, e) => { ProcessEntry(item_.Id, item_.Text); };
                        sectionStack.GestureRecognizers.Add(_tapGestureHistItem);

                        lastValuesGrid.Children.Add(sectionStack, 0, index);

                        index++;
                    }
                }


                // The handler is attached before Text is set, so the search button state follows
                // every later text change.
                FoodEntry.TextChanged += FoodEntry_TextChanged;
                FoodEntry.Text = "";
                FoodEntry.SearchButtonPressed += FoodEntry_SearchButtonPressed;

                App.apc.GA_TrackScreen(this.ToString());

            }
            catch (Exception ex)
            {
                // A failure anywhere above is logged and swallowed, so the page can still open
                // with only part of its setup done.
                App.apc.PostException("FoodPage::FoodPage:Exception " + ex.ToString());
            }

        }
        private void FoodEntry_SearchButtonPressed(object sender, EventArgs e)
        {
            // Pressing search on the keyboard reuses the button logic; that handler never reads
            // sender or args, so passing nulls is harmless.
            ButtonSearch_Clicked(null, null);
        }

        private void FoodEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Search is possible only when the entry holds at least one character.
            ButtonSearch.IsEnabled = (FoodEntry.Text.Length > 0);
        }

        async void ButtonSearch_Clicked(object sender, EventArgs e)
        {
            try
            {
                List<Recipe> list = null;

                // The loading dialog is disposed when the using block ends, so it is closed before
                // any navigation or error alert appears.
                using (UserDialogs.Instance.Loading(TxtResource.txt_loading))
                {
                    list = await App.apc.GetRecipesAsync(FoodEntry.Text);
                }

                // With no results, the no-results page gets the query text. With exactly one
                // result, the app goes straight to a custom entry for that recipe's title and id.
                // With two or more, the full list is shown.
                switch (list.Count)
                {
                    case 0:
                        await App.apc.PushAsync(Navigation, new FoodSearchNoResultsPage(record, FoodEntry.Text));
                        break;
                    case 1:
                        await App.apc.PushAsync(Navigation, new FoodCustomEntryPage(record, list.First().title, list.First().id, FoodPageMode.CustomEntry));
                        break;
                    default:
                        await App.apc.PushAsync(Navigation, new FoodSearchMoreResultsPage(list, record));
                        break;
                }
            }
            catch (RestExceptionHandler re)
            {
                // A template-based message is preferred; if it comes back empty, the alert shows
                // the result text, or the raw HTTP response when the result is empty.
                string output = App.apc.BuildErrorMessage(re.Data["template"].ToString());
                if (output != "")
                    await this.DisplayAlert("Error", 
                                            output, 
                                            "OK");
                else
                    await this.DisplayAlert("Error", 
                                            re.Data["result"].ToString().Length == 0 ? re.Data["httpResponse"].ToString() : re.Data["result"].ToString(), 
                                            "OK");
                // The null-conditional calls keep a missing Data value from throwing while the
                // details are logged.
                App.apc.PostException("FoodPage::ButtonSearch_Clicked:RestExceptionHandler " + re.ToString() + ";code:" + re.Data["code"]?.ToString() +
                                                                                                               ";result:" + re.Data["result"]?.ToString() +
                                                                                                               ";httpStatusCode:" + re.Data["httpStatusCode"]?.ToString() +
                                                                                                               ";httpResponse:" + re.Data["httpResponse"]?.ToString());
            }

            catch (Exception ex)
            {
                // no internet
                if (App.apc.IsOfflineException(ex))
                {
                    await this.DisplayAlert("Error", 
                                            TxtResource.txt_food_offline_request_message, 
                                            "OK");
                }
                else
                {
                    await this.DisplayAlert("Error",
                                            TxtResource.txt_error_unable_to_process_request,
                                            "OK");
                }
                App.apc.HandleException(ex, "FoodPage::ButtonSearch_Clicked:Exception");
            }

        }

        // add new food
        async void AddNewFood_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A new entry starts with an empty name and id 0.
                await App.apc.PushAsync(Navigation, new FoodCustomEntryPage(record, "", 0, FoodPageMode.NewEntry));
            }
            catch (Exception ex)
            {
                App.apc.PostException("FoodPage::PushAsync:Exception " + ex.ToString());
            }
        }

        /// <summary>
        /// Called when a history row is tapped; it completes the food event without going through a
        /// search.
        /// </summary>
        private void ProcessEntry( int itemId, string name )
        {
            record.FoodEvent = true;
            record.FoodId = itemId;
            record.FoodName = name;

            LastSelectionItem item = new LastSelectionItem();
            item.Text = name;
            item.Id = itemId;
            // History stores only the food's identity, so the amount and measure are left at
            // neutral values.
            item.Amount = 0;
            item.Measure = "";
            App.apc.WriteLastActiveSelection("FoodLastSelection", App.settings.HistoryLevel, item);

            // GoingFrom is set before the record is posted. Afterwards, the detail navigation is
            // popped to its root and the side menu is closed.
            App.apc.GoingFrom = Helper.Category.food;

            App.apc.PostRecord(record, Category.food);
            ((MainPage)Application.Current.MainPage).Detail.Navigation.PopToRootAsync();
            ((MainPage)Application.Current.MainPage).IsPresented = false;
        }
    }
}
