/*
 * Lets the user name a food and build its list of ingredients, then stores the result as the food
 * choice on a UserRecord. In CustomEntry mode the page loads an existing recipe's ingredients on
 * its first appearance and keeps a snapshot of them to detect edits; in NewEntry mode it starts
 * with an empty list. Adding an ingredient pushes a modal picker page, and the next OnAppearing
 * reads the picked ingredient back through the page field. SetState keeps the continue button, the
 * counter and the ingredient grid in step with the ingredients collection. On continue,
 * ProcessEntry posts a new recipe when needed, records the food and pops back to the root page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using brivaria.ibdfighter.Helper;
using Xamarin.Forms;
using brivaria.ibdfighter.TxtResources;

namespace brivaria.ibdfighter
{
    public partial class FoodCustomEntryPage : ContentPage
    {
        UserRecord record;
        /// <summary>
        /// NewEntry always posts a new recipe; CustomEntry loads recipe _id and posts a new one
        /// only if the user changed it.
        /// </summary>
        FoodPageMode _mode;

        /// <summary>
        /// Holds the modal picker between AddIngredient_Clicked and the next OnAppearing; a
        /// non-null value marks that appearance as a return from the picker.
        /// </summary>
        FoodAddIngredientPage page;

        /// <summary>
        /// One ingredient row with its display text and server id; it has no Equals override, so
        /// the Except calls in ProcessEntry compare instances by reference.
        /// </summary>
        public class SelectionItem {
            public string Text { get; set; }
            public int id { get; set; }

            public SelectionItem() {
            }
        }

        ObservableCollection<SelectionItem> ingredients;
        /// <summary>
        /// Snapshot of the loaded ingredients in CustomEntry mode, compared with the working list
        /// to detect edits.
        /// </summary>
        ObservableCollection<SelectionItem> cacheIngredients;
        int _id;
        string cacheFoodName;
        /// <summary>
        /// Set after the first full load so later appearances without the picker do not load the
        /// recipe again and duplicate its ingredients.
        /// </summary>
        bool bOnAppeared;

        public FoodCustomEntryPage(UserRecord item, string FoodName, int id, FoodPageMode mode)
        {
            try
            {
                cacheFoodName = FoodName;

                record = item;
                _mode = mode;
                _id = id;

                ingredients = new ObservableCollection<SelectionItem>();
                cacheIngredients = new ObservableCollection<SelectionItem>();

                InitializeComponent();

                // Other modes keep the title as it is after InitializeComponent.
                if (_mode == FoodPageMode.NewEntry)
                {
                    labelTitle.Text = TxtResource.txt_record_food_add_food;
                }

                ButtonContinue.Clicked += ButtonContinue_Clicked;
                
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += AddIngredient_Clicked;
                AddIngredient.GestureRecognizers.Add(tapGestureRecognizer);

                var showIngredientsGestureRecognizer = new TapGestureRecognizer();
                showIngredientsGestureRecognizer.Tapped += ShowIngredients_Clicked;
                linkShowIngredients.GestureRecognizers.Add(showIngredientsGestureRecognizer);

                FoodEntry.TextChanged += FoodEntry_TextChanged;

                // Fires FoodEntry_TextChanged once, which refreshes state without rebuilding the
                // grid.
                FoodEntry.Text = FoodName;

                // Full pass so the grid starts empty and NoIngredients shows.
                SetState(true);

                App.apc.GA_TrackScreen(this.ToString());

            }
            catch (Exception ex)
            {
                // Setup errors are reported, not rethrown, so the page can still appear partly set
                // up.
                App.apc.PostException("FoodCustomEntryPage::Exception " + ex.ToString());
            }
        }

        void ShowIngredients_Clicked(object sender, EventArgs e)
        {
            try
            {
                showIngredients.IsVisible = false;
                ingredientsList.IsVisible = true;
            }
            catch (Exception ex)
            {
                App.apc.PostException("FoodCustomEntryPage::Exception  " + ex.ToString());
            }
        }

        async void AddIngredient_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Kept in the field so OnAppearing can read the picked ingredient after the modal
                // closes.
                page = new FoodAddIngredientPage();
                await App.apc.PushModalAsync(Navigation, page);
            }
            catch (Exception ex)
            {
                App.apc.PostException("FoodCustomEntryPage::AddIngredient_Clicked:Exception " + ex.ToString());
            }
        }

        /// <summary>
        /// Text edits change only the button and the counter, so the grid is not rebuilt.
        /// </summary>
        void FoodEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetState();
        }

        async void ButtonContinue_Clicked(object sender, EventArgs e)
        {
            await ProcessEntry(FoodEntry.Text);
        }

        void SetState(bool recreateStackLayout = false)
        {
            // Continue is enabled only with at least one ingredient and a non-empty name.
            ButtonContinue.IsEnabled = ingredients.Count>0 & FoodEntry.Text.Length > 0;

            if (_mode == FoodPageMode.CustomEntry)
            {
                // Only CustomEntry shows the count, for example contains text, then 3, then the
                // ingredients text.
                labelIngredients.Text = TxtResource.txt_record_food_contains + " " + ingredients.Count + " " + TxtResource.txt_record_food_ingredients_number;
            }

            NoIngredients.IsVisible = ingredients.Count == 0;

            // Rebuild only when the list content changed; every row is recreated from the current
            // ingredients.
            if (recreateStackLayout)
            {
                ingredientsGrid.Children.Clear();

                // Row index; its parity alternates the stripes, so row 0 uses scaleColor1Style and
                // row 1 uses scaleColor2Style.
                var odd = 0;
                foreach (var item in ingredients)
                {
                    var itemLayout = new StackLayout() {
                        Padding = new Thickness(20, 11, 20, 11),
                        Orientation = StackOrientation.Horizontal,
                        Spacing=17,
                        Style = ((odd % 2) == 1) ? (Style)Application.Current.Resources["scaleColor2Style"] : (Style)Application.Current.Resources["scaleColor1Style"],
                        Children = {
                            new Label(){ Text = item.Text, VerticalOptions = LayoutOptions.Center, Style = (Style)App.Current.Resources["labelParagraphStyle"] }
                        }
                    };

                    // Second column holds the X remove marker, styled to match its row.
                    var itemLayout2 = new StackLayout()
                    {
                        Padding = new Thickness(9, 11, 0, 11),
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 17,
                        Style = ((odd % 2) == 1) ? (Style)Application.Current.Resources["scaleColor2Style"] : (Style)Application.Current.Resources["scaleColor1Style"],
                        Children = {
                            new Label(){ Text = " X ", VerticalOptions = LayoutOptions.Center, Style = (Style)App.Current.Resources["labelParagraphStyle"] }
                        }
                    };

                    var tapGestureRecognizer = new TapGestureRecognizer();
                    // Captures this row's item; the rebuild afterwards renumbers the rows so the
                    // stripes stay alternating.
                    tapGestureRecognizer.Tapped += (s, e) => {
                        ingredients.Remove(item);
                        SetState(true);
                    };
                    itemLayout2.GestureRecognizers.Add(tapGestureRecognizer);

                    ingredientsGrid.Children.Add(itemLayout, 0, odd);
                    ingredientsGrid.Children.Add(itemLayout2, 1, odd);

                    odd++;
                }
            }
        }

        async System.Threading.Tasks.Task ProcessEntry(string foodName)
        {
            try
            {
                // Ends up as the food id stored on the record: either the id returned by the
                // server or the _id passed in.
                var id = 0;

                // Checks both directions because the cache holds the same objects as the list:
                // cache {A,B} with list {A,C} gives B from the first Except and C from the second,
                // so a new recipe is posted. An item removed and picked again is a new object and
                // also counts as a change.
                if (_mode == FoodPageMode.NewEntry || (_mode == FoodPageMode.CustomEntry && (foodName != cacheFoodName || cacheIngredients.Except(ingredients).Count() >= 1 || ingredients.Except(cacheIngredients).Count()>=1 )))
                {
                    var recipe = new Recipe();
                    // Zero marks a new recipe; PostRecipeAsync returns the id to use.
                    recipe.id = 0;
                    recipe.title = foodName;
                    recipe.ingredients = new List<Ingredient>();

                    foreach (var ingredient in ingredients)
                    {
                        recipe.ingredients.Add(new Ingredient() { id = ingredient.id, title = ingredient.Text });
                    }

                    // The loading indicator is disposed when the awaited post finishes or throws.
                    using (Acr.UserDialogs.UserDialogs.Instance.Loading(TxtResource.txt_loading))
                        id = await App.apc.PostRecipeAsync(recipe);

                } else {
                    id = _id;
                }

                record.FoodEvent = true;
                record.FoodId = id;
                record.FoodName = foodName;

                // Amount 0 and an empty measure, because this page collects only a name and an id.
                var lastSelectionItem = new LastSelectionItem(){
                    Text = foodName,
                    Id = id,
                    Amount = 0,
                    Measure = ""
                };

                // Saves the choice as the latest food selection, using the configured history
                // level.
                App.apc.WriteLastActiveSelection("FoodLastSelection", App.settings.HistoryLevel, lastSelectionItem);

                // GoingFrom is set before the record is posted.
                App.apc.GoingFrom = Category.food;
                App.apc.PostRecord(record, Category.food);

                // Returns to the root of the detail stack, then closes the side menu.
                await ((MainPage)App.Current.MainPage).Detail.Navigation.PopToRootAsync();

                ((MainPage)App.Current.MainPage).IsPresented = false;

            }
            catch (RestExceptionHandler re)
            {
                // Prefers a message built from the error template; otherwise shows result, or the
                // raw httpResponse when result is empty.
                var errorMessage = App.apc.BuildErrorMessage(re.Data["template"].ToString());

                if (errorMessage != "")
                {
                    await this.DisplayAlert("Error", errorMessage, "OK");
                } else {
                    await this.DisplayAlert("Error", (re.Data["result"].ToString().Length == 0) ? re.Data["httpResponse"].ToString() : re.Data["result"].ToString(), "OK");
                }

                App.apc.PostException("FoodCustomEntryPage::ProcessEntry:RestExceptionHandler " + re.ToString() + ";code:" + re.Data["code"] + ";result:" + re.Data["result"] + ";httpStatusCode:" + re.Data["httpStatusCode"] + ";httpResponse:" + re.Data["httpResponse"] + "");
                // The record is not posted and the page stays open, so the user can try again.
                return;
            }
            catch (Exception ex)
            {
                // Other failures get either the offline message or a generic one.
                if (App.apc.IsOfflineException(ex))
                {
                    await this.DisplayAlert("Error", TxtResource.txt_food_offline_request_message, "OK");
                }
                else
                {
                    await this.DisplayAlert("Error", TxtResource.txt_error_unable_to_process_request, "OK");
                }

                App.apc.HandleException(ex, "FoodCustomEntryPage::ProcessEntry:Exception");
            }
        }

        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // A non-null page means this appearance is the return from the ingredient picker.
                if ( page != null )
                {
                    // Add ingredient from page
                    if (page.ingredient.id != 0 && page.ingredient.title != "")
                    {
                        // A zero id or empty title adds nothing; only a real pick triggers a grid
                        // rebuild.
                        ingredients.Add(new SelectionItem() { id = page.ingredient.id, Text = page.ingredient.title} );

                        SetState(true);
                    }

                    // Cleared so the next appearance is not taken as another picker return.
                    page = null;
                } else {
                    // Create Page - No page was called meanwhile
                    if (bOnAppeared)
                    {
                        SetState();
                        return;
                    }

                    if (_mode == FoodPageMode.CustomEntry)
                    {
                        Recipe recipe = null;

                        // Loads the recipe being edited, with its ingredients, while a loading
                        // indicator shows.
                        using (Acr.UserDialogs.UserDialogs.Instance.Loading(TxtResource.txt_loading))
                            recipe = await App.apc.GetRecipesWithIngredientsAsync(_id.ToString());

                        foreach (var ingredient in recipe.ingredients)
                        {
                            ingredients.Add(new SelectionItem() { id = ingredient.id, Text = ingredient.title });
                        }
                        // The snapshot shares the SelectionItem objects, which is what the
                        // reference comparison in ProcessEntry relies on.
                        cacheIngredients = new ObservableCollection<SelectionItem>(ingredients);

                        if (recipe.ingredients.Count == 0)
                        {
                            // recipe has no ingredients
                            await this.DisplayAlert("Error", TxtResource.txt_error_unable_to_read_ingredients, "OK");
                            await ((MainPage)App.Current.MainPage).Detail.Navigation.PopAsync();
                        }
                    }

                    bOnAppeared = true;
                    SetState(true);
                }
            }
            catch (RestExceptionHandler re)
            {
                // Same REST error display as in ProcessEntry; bOnAppeared stays false, so the next
                // appearance tries the load again.
                var errorMessage = App.apc.BuildErrorMessage(re.Data["template"].ToString());

                if (errorMessage != "")
                {
                    await this.DisplayAlert("Error", errorMessage, "OK");
                }
                else
                {
                    await this.DisplayAlert("Error", (re.Data["result"].ToString().Length == 0) ? re.Data["httpResponse"].ToString() : re.Data["result"].ToString(), "OK");
                }

                App.apc.PostException("FoodCustomEntryPage::OnAppearing:RestExceptionHandler " + re.ToString() + ";code:" + re.Data["code"] + ";result:" + re.Data["result"] + ";httpStatusCode:" + re.Data["httpStatusCode"] + ";httpResponse:" + re.Data["httpResponse"] + "");
                return;
            }
            catch (Exception ex)
            {
                // Network-related failures get the offline message; all others get the generic
                // one.
                if (App.apc.IsOfflineException(ex))
                {
                    await this.DisplayAlert("Error", TxtResource.txt_food_offline_request_message, "OK");
                }
                else
                {
                    await this.DisplayAlert("Error", TxtResource.txt_error_unable_to_process_request, "OK");
                }

                App.apc.HandleException(ex, "FoodCustomEntryPage::OnAppearing:Exception");
            }
        }
    }
}
