/*
 * Shown when a food search finds nothing: it echoes the searched name in quotes, pops back to the
 * previous page to search again, or opens a custom food entry page in new-entry mode for the same
 * record and name. Errors in setup and navigation go to App.apc.PostException instead of being
 * thrown.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UnitsNet;
using UnitsNet.Units;
using brivaria.ibdfighter.Helper;
using Newtonsoft.Json;
using System.Net.Http;

namespace brivaria.ibdfighter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoodSearchNoResultsPage : ContentPage
    {
        /// <summary>
        /// Kept so the tap handler can pass the record and name on to the entry page.
        /// </summary>
        string foodName;
        private UserRecord record;

        public FoodSearchNoResultsPage(UserRecord item, string aFoodName)
        {
            try
            {
                record = item;
                foodName = aFoodName;
                // Must run before the named controls below are used, since the XAML creates them.
                InitializeComponent();
                ButtonSearchAgain.Clicked += ButtonSearchAgain_Clicked;
                LabelFoodName.Text = "\"" + foodName + "\"";

                // A tap recognizer makes the add-new-food element act as a link.
                TapGestureRecognizer tapNewFood = new TapGestureRecognizer();
                tapNewFood.Tapped += AddNewFood_Clicked;
                linkAddNewFood.GestureRecognizers.Add(tapNewFood);

                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (Exception exception)
            {
                App.apc.PostException("FoodSearchNoResultsPage::FoodSearchNoResultsPage:Exception " + exception.ToString());
            }
        }

        private void ButtonSearchAgain_Clicked(Object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private async void AddNewFood_Clicked(Object sender, EventArgs e)
        {
            try
            {
                await App.apc.PushAsync(Navigation, new FoodCustomEntryPage(record, foodName, 0, FoodPageMode.NewEntry));
            }
            catch (Exception exception)
            {
                App.apc.PostException("FoodSearchNoResultsPage::FoodSearchNoResultsPage:Exception " + exception.ToString());
            }
        }
    }
}
