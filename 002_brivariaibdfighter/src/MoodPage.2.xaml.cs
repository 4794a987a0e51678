/*
 * Builds the mood-recording page in code: a header grid with a title trail and an icon, then a
 * one-row special scale and a five-row common scale, all inside a scroll view. InitializeComponent
 * composes the layout through static helpers that resolve text through TranslateExtension and
 * styles from the application resource dictionary.
 */
using brivaria.ibdfighter;
using brivaria.ibdfighter.TxtResources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brivaria.ibdfighter
{
    public partial class MoodPage : ContentPage {
        /// <summary>
        /// Scale0 is the only row of the special grid; Scale1 through Scale5 fill rows 0 to 4 of
        /// the common grid.
        /// </summary>
        private StackLayout Scale0, Scale1, Scale2, Scale3, Scale4, Scale5;
        private Image IconStress;
        private Grid MainGrid2;

        private void InitializeComponent() {
            Title = Translate("txt_app_header");
            NavigationPage.SetBackButtonTitle(this, "");
            NavigationPage.SetTitleIcon(this, "navbar_icon.png");
            Style = GetStyle("pageStyle");

            var headerLine = new BoxView { Style = GetStyle("recordMoodHorizontalLineStyle") };

            var headerTitleRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            headerTitleRow.Children.Add(new Label { Text = Translate("txt_record_mood"), Style = GetStyle("labelRecordStyle") });
            headerTitleRow.Children.Add(new Label { Text = ">", Style = GetStyle("labelTitleStyle") });
            headerTitleRow.Children.Add(new Label { Text = Translate("txt_record_mood_level"), Style = GetStyle("labelTitleStyle") });

            var headerTitleStack = new StackLayout {
                Spacing = 3,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            headerTitleStack.Children.Add(headerLine);
            headerTitleStack.Children.Add(headerTitleRow);

            var headerTitleCell = new StackLayout();
            Grid.SetRow(headerTitleCell, 0);
            Grid.SetColumn(headerTitleCell, 0);
            headerTitleCell.Children.Add(headerTitleStack);

            IconStress = new Image {
                Source = "ic_mood_small_color.png",
                HeightRequest = 35,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                StyleId = "IconStress"
            };

            var iconStack = new StackLayout {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            iconStack.Children.Add(IconStress);

            var iconCell = new StackLayout { Padding = new Thickness(0) };
            Grid.SetRow(iconCell, 0);
            Grid.SetColumn(iconCell, 1);
            iconCell.Children.Add(iconStack);

            MainGrid2 = new Grid {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                StyleId = "MainGrid2"
            };
            MainGrid2.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            MainGrid2.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            MainGrid2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(38) });
            MainGrid2.Children.Add(headerTitleCell);
            MainGrid2.Children.Add(iconCell);

            var header = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(45, 15, 45, 15),
                Style = GetStyle("recordHeaderStyle"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            header.Children.Add(MainGrid2);

            var specialSection = new StackLayout { Spacing = 10, Padding = new Thickness(45, 22, 45, 10) };
            specialSection.Children.Add(new Label { Text = Translate("txt_record_mood_special"), Style = GetStyle("labelTitleInputStyle") });

            var specialGrid = CreateScaleGrid(1);
            AddScaleMarker(specialGrid, 0, "scale1Style");
            Scale0 = AddScaleCell(specialGrid, 0, "Scale0", "scaleColor1Style");
            Scale0.Children.Add(CreateScaleLabel("txt_scale_mood_looking_forward", "labelParagraphStyle"));
            specialSection.Children.Add(specialGrid);

            var commonSection = new StackLayout { Spacing = 10, Padding = new Thickness(45, 22, 45, 40) };
            commonSection.Children.Add(new Label { Text = Translate("txt_record_mood_common"), Style = GetStyle("labelTitleInputStyle") });

            var commonGrid = CreateScaleGrid(5);

            AddScaleMarker(commonGrid, 0, "scale1Style");
            Scale1 = AddScaleCell(commonGrid, 0, "Scale1", "scaleColor1Style");
            Scale1.AutomationId = "Scale1";
            Scale1.Children.Add(CreateScaleLabel("txt_scale_1", "labelTitleInputStyle"));
            Scale1.Children.Add(CreateScaleLabel("txt_scale_mood_very_good", "labelParagraphStyle"));

            AddScaleMarker(commonGrid, 1, "scale2Style");
            Scale2 = AddScaleCell(commonGrid, 1, "Scale2", "scaleColor2Style");
            Scale2.Children.Add(CreateScaleLabel("txt_scale_2", "labelTitleInputStyle"));

            AddScaleMarker(commonGrid, 2, "scale3Style");
            Scale3 = AddScaleCell(commonGrid, 2, "Scale3", "scaleColor1Style");
            Scale3.Children.Add(CreateScaleLabel("txt_scale_3", "labelTitleInputStyle"));
            Scale3.Children.Add(CreateScaleLabel("txt_scale_mood_average", "labelParagraphStyle"));

            AddScaleMarker(commonGrid, 3, "scale4Style");
            Scale4 = AddScaleCell(commonGrid, 3, "Scale4", "scaleColor2Style");
            Scale4.Children.Add(CreateScaleLabel("txt_scale_4", "labelTitleInputStyle"));

            AddScaleMarker(commonGrid, 4, "scale5Style");
            Scale5 = AddScaleCell(commonGrid, 4, "Scale5", "scaleColor1Style");
            Scale5.Children.Add(CreateScaleLabel("txt_scale_5", "labelTitleInputStyle"));
            Scale5.Children.Add(CreateScaleLabel("txt_scale_mood_very_bad", "labelParagraphStyle"));

            commonSection.Children.Add(commonGrid);

            var pageStack = new StackLayout();
            pageStack.Children.Add(header);
            pageStack.Children.Add(specialSection);
            pageStack.Children.Add(commonSection);

            Content = new ScrollView { Content = pageStack };
        }

        private static string Translate(string key) {
            var extension = new TranslateExtension { Text = key };
            // ProvideValue is called with a null service provider, and its result is cast to
            // string.
            return (string)((IMarkupExtension)extension).ProvideValue(null);
        }

        private static Style GetStyle(string key) {
            // A key missing from the application resources, or one mapped to a non-Style value,
            // throws here.
            return (Style)Application.Current.Resources[key];
        }

        private static Grid CreateScaleGrid(int rowCount) {
            var grid = new Grid { ColumnSpacing = 0, RowSpacing = 2 };
            for (int i = 0; i < rowCount; i++) {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            }
            // Column 0 is a 10-unit marker strip for AddScaleMarker; column 1 takes the remaining
            // width for AddScaleCell.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            return grid;
        }

        private static void AddScaleMarker(Grid grid, int row, string styleKey) {
            var marker = new StackLayout { Style = GetStyle(styleKey) };
            Grid.SetRow(marker, row);
            Grid.SetColumn(marker, 0);
            grid.Children.Add(marker);
        }

        private static StackLayout AddScaleCell(Grid grid, int row, string name, string styleKey) {
            var cell = new StackLayout {
                Padding = new Thickness(20, 11, 0, 11),
                Orientation = StackOrientation.Horizontal,
                Spacing = 17,
                Style = GetStyle(styleKey),
                StyleId = name
            };
            Grid.SetRow(cell, row);
            Grid.SetColumn(cell, 1);
            grid.Children.Add(cell);
            return cell;
        }

        private static Label CreateScaleLabel(string textKey, string styleKey) {
            return new Label {
                VerticalOptions = LayoutOptions.Center,
                Text = Translate(textKey),
                Style = GetStyle(styleKey)
            };
        }
    }
}
