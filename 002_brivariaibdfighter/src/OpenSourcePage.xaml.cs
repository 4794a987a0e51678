/*
 * Builds one tappable row per entry of Constants.OpenSourceLibraries in the Libraries grid.
 * Tapping a row opens that library's link and sends an analytics event naming the library and the
 * device.
 */
using System;

using Xamarin.Forms;
using System.Net.Http;

namespace brivaria.ibdfighter
{
    public partial class OpenSourcePage : ContentPage
    {
        public OpenSourcePage()
        {
            InitializeComponent();

            // index sets both the grid row and the row style: rows 0, 2 and 4 get
            // scaleColor1Style, rows 1 and 3 get scaleColor2Style.
            int index = 0;
            foreach (OpenSourceLibrary lib in Constants.OpenSourceLibraries)
            {
                StackLayout licLayout = new StackLayout
                {
                    Padding = new Thickness(20, 11, 0, 11),
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 17,

                    Style = (index%2==1 ?
                             (Style)Xamarin.Forms.Application.Current.Resources["scaleColor2Style"] :
                             (Style)Xamarin.Forms.Application.Current.Resources["scaleColor1Style"])
                };
                licLayout.Children.Add(new Label
                {
                    Text = lib.GetLine1 + Environment.NewLine + lib.GetLine2,
                    VerticalOptions = LayoutOptions.Center,
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["labelParagraphStyle"]
                });

                var c_tapGest = new TapGestureRecognizer();
                c_tapGest.Tapped += (s, e) =>
                {
                    Device.OpenUri(new Uri(lib.Link));

                    // The event label falls back to "unknown" when platformInfo is null.
                    App.apc.GA_TrackEvent(App.storeService.UserGuid,
                                      "OpenSourceLicense",
                                      (App.platformInfo != null ? (App.platformInfo.GetModel() + " (ver: " + App.platformInfo.GetVersion() + ")") : "unknown"),
                                      lib.Name,
                                      0);
                };
                licLayout.GestureRecognizers.Add(c_tapGest);

                // Places the row in column 0 at row index.
                Libraries.Children.Add(licLayout, 0, index);
                index++;
            }

            App.apc.GA_TrackScreen(this.ToString());
        }

    }
}
