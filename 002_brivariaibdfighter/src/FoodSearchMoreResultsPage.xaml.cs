/*
 * Shows a list of recipes as tappable rows in a grid, one row per recipe, with row colours
 * alternating. Tapping a row opens a custom food entry page for that recipe, passing along the
 * user record given to the constructor. Errors during construction are reported through App.apc
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using brivaria.ibdfighter.Helper;

namespace brivaria.ibdfighter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FoodSearchMoreResultsPage : ContentPage
	{
        UserRecord record;
        public FoodSearchMoreResultsPage(List<Recipe> listRecipes, UserRecord item)
        {
            try
            {
                record = item;
                InitializeComponent();
                // The index sets both the grid row and the style: even rows get scaleColor1Style
                // and odd rows get scaleColor2Style, so row 0 uses style 1 and row 1 uses style 2.
                int i = 0;
                foreach (Recipe r in listRecipes)
                {
                    StackLayout layout = new StackLayout
                    {
                        Padding = new Thickness(20, 11, 20, 11),
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 17,
                        Style = (i % 2 == 1) ? (Xamarin.Forms.Style)Application.Current.Resources["scaleColor2Style"] : (Xamarin.Forms.Style)Application.Current.Resources["scaleColor1Style"],
                    };
                    layout.Children.Add(new Label
                    {
                        Text = r.title,
                        VerticalOptions = LayoutOptions.Center,
                        Style = (Xamarin.Forms.Style)Application.Current.Resources["labelParagraphStyle"],
                    });
                    TapGestureRecognizer tapGesture = new TapGestureRecognizer();
                    // Each handler keeps its own recipe r, because a C# foreach variable is new on
                    // every pass.
                    tapGesture.Tapped += async (s, e) => {
                        await App.apc.PushAsync(this.Navigation, new FoodCustomEntryPage(record, r.title, r.id,FoodPageMode.CustomEntry));
                    };
                    layout.GestureRecognizers.Add(tapGesture);
                    // Each recipe goes in column 0 at row i.
                    resultsGrid.Children.Add(layout, 0, i);
                    i++;
                }

                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (Exception ex)
            {
                // If a step fails, such as a missing style key, the error is logged and any rows
                // already added stay on the page.
                App.apc.PostException("FoodSearchMoreResultsPage::FoodSearchMoreResultsPage:Exception " + ex.ToString());
            }
        }
	}
}
