/*
 * A modal search page where the user types an ingredient name, sees up to 30 matching ingredients
 * as tappable rows, and picks one; the choice is handed back through the public ingredient field
 * once the page pops. Each text change saves the text in a static field and starts a background
 * task that waits one second, then searches only if the text has not changed since. A static
 * semaphore lets one search run at a time. A search clears the rows and shows the activity
 * indicator on the UI thread, fills the result list from the API, and then rebuilds the rows on
 * the UI thread.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Net.NetworkInformation;
using System.Linq;
using UnitsNet;
using UnitsNet.Units;

namespace brivaria.ibdfighter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoodAddIngredientPage : ContentPage
    {

        /// <summary>
        /// One result row: the title shown to the user and the ingredient id that a tap copies into
        /// ingredient.
        /// </summary>
        public class SelectionItem
        {
            public string Text { get; set; }
            public int id { get; set; }
        }

        /// <summary>
        /// Static, so all instances share it; the delayed tasks compare against it to tell whether
        /// a newer keystroke came in.
        /// </summary>
        private static string searchVal="";
        /// <summary>
        /// A count of one means only one SearchIngredients body runs at a time, so two searches
        /// never clear and fill searchIngredients together.
        /// </summary>
        private static SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Filled off the UI thread in SearchIngredients and read on the UI thread when the rows
        /// are built; both happen while the semaphore is held.
        /// </summary>
        private ObservableCollection<SelectionItem> searchIngredients;


        // this contains data from selecited ingredient after this page closes
        public Ingredient ingredient = new Ingredient()
        {
            title = "",
            id = 0
        };


        public FoodAddIngredientPage()
        {
            try
            {
                searchIngredients = new ObservableCollection<SelectionItem>();

                InitializeComponent();
                ButtonBack.Clicked += ButtonBack_Clicked;
                IngredientSearch.TextChanged += IngredientSearch_TextChanged;
                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (Exception e)
            {
                App.apc.PostException("FoodAddIngredientPage::Exception " + e);
            }
        }

        /// <summary>
        /// Typing "rice" quickly starts four tasks; the ones for "r", "ri" and "ric" wake after
        /// 1000 ms, find searchVal is now "rice", and return, so only the last one searches.
        /// </summary>
        void IngredientSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchVal = IngredientSearch.Text;
            Task.Factory.StartNew(async () =>
             {
                 // get sure search string is reget
                 string searchIngrdient = searchVal;
                 await Task.Delay(1000);
                 if (searchIngrdient != searchVal) return;
                 await semaphoreSlim.WaitAsync();
                 try
                 {
                     await SearchIngredients(searchIngrdient);
                 }
                 finally
                 {
                     semaphoreSlim.Release();
                 }
             });
        }


        /// <summary>
        /// Assumes the grid was already cleared. It adds one row per result in column 0,
        /// alternating the background by row parity (row 0 uses scaleColor1Style, row 1 uses
        /// scaleColor2Style).
        /// </summary>
        private void CreateSearchIngredientsResultStackLayout()
        {
            int counterRow = 0;
            foreach (var SICollection in searchIngredients)
            {

                StackLayout ingredientsWrap = new StackLayout
                {
                    Padding = new Thickness(20, 11, 20, 11),
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 17,
                    Style = (counterRow % 2 == 1) ? (Style)Application.Current.Resources["scaleColor2Style"] : (Style)Application.Current.Resources["scaleColor1Style"],
                };

                Label ingredientsLabel = new Label
                {
                    Text = SICollection.Text,
                    VerticalOptions = LayoutOptions.Center,
                    Style = (Style)Application.Current.Resources["labelParagraphStyle"]
                };
                ingredientsWrap.Children.Add(ingredientsLabel);
                var tap = new TapGestureRecognizer();
                // The foreach variable is a fresh copy in each iteration, so each handler returns
                // its own row's item.
                tap.Tapped += (s, e) =>
                {
                    ingredient.title = SICollection.Text;
                    ingredient.id = SICollection.id;
                    Navigation.PopModalAsync();
                };

                ingredientsWrap.GestureRecognizers.Add(tap);
                ingredientsGrid.Children.Add(ingredientsWrap, 0, counterRow);

                counterRow++;
                // The stop comes after the 30th row (index 29) is added, so at most 30 results are
                // shown.
                if (counterRow == 30) break;

            }
        }


        // make it sync
        public Task BeginInvokeOnMainThreadAsync(Action action)
        {
            // Wraps Device.BeginInvokeOnMainThread in a Task that completes after the action has
            // run on the UI thread, or faults with its exception, so callers can wait for UI
            // changes before going on.
            var tcs = new TaskCompletionSource<object>();
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                    tcs.SetResult(null);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }

        private async Task SearchIngredients(string str)
        {
            try
            {
                await BeginInvokeOnMainThreadAsync(() =>
                                            {
                                                ingredientsGrid.Children.Clear();
                                                ActIndicator.IsVisible = true;
                                                ActIndicator.IsRunning = true;
                                            });
                searchIngredients.Clear();
                // An empty string skips the API call, which leaves the list empty, so the grid
                // ends up with no rows.
                if (str != "")
                {
                    var result = await App.apc.GetIngredientsAsync(str);
                    foreach (Ingredient i in result)
                    {
                        searchIngredients.Add(new SelectionItem() { id=i.id, Text = i.title });
                    }
                }
            }
            catch (RestExceptionHandler ex)
            {
                // REST failures show a message built from the template and log the details; any
                // other exception goes to HandleException. In both cases the rows are built from
                // whatever was added before the failure.
                App.apc.BuildErrorMessage(ex.Data["template"].ToString());
                App.apc.PostException("FoodAddIngredientPage::SearchIngredients:RestExceptionHandler " + ex.ToString() + ";code:" + ex.Data["code"] + ";result:" + ex.Data["result"] + ";httpStatusCode:" + ex.Data["httpStatusCode"] + ";httpResponse:" + ex.Data["httpResponse"]);
            }
            catch (Exception e)
            {
                App.apc.HandleException(e, "FoodAddIngredientPage::SearchIngredients:Exception");
            }
            finally
            {
                // Also after a failed lookup, so the indicator never stays spinning.
                await BeginInvokeOnMainThreadAsync(() =>
                                            {
                                                ActIndicator.IsVisible = false;
                                                ActIndicator.IsRunning = false;
                                                CreateSearchIngredientsResultStackLayout();
                                            });
            }

        }

        private void ButtonBack_Clicked(object sender, EventArgs e)
        {
            // Back clears the selection to title "" and id 0, so the caller sees that nothing was
            // chosen.
            ingredient.title = "";
            ingredient.id = 0;
            Navigation.PopModalAsync();
        }
    }
}
