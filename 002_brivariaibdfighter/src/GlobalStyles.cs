/*
 * Builds the app-wide set of named styles. InitializeStyles puts in a new ResourceDictionary,
 * defines shared colors and sizes, and registers one keyed Style for each control role: pages,
 * buttons, labels, entries, pickers, divider lines and layout panels. Every style is added under a
 * string key, so none of them applies by default. A control gets a style only by referring to its
 * key, and only after InitializeStyles has run.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brivaria.ibdfighter
{
    public class GlobalStyles : Application
    {
        /// <summary>
        /// Leaves Resources untouched. The styles exist only once InitializeStyles is called.
        /// </summary>
        public GlobalStyles()
        {
        }

        public void InitializeStyles()
        {
            // Replacing the dictionary drops any earlier entries. A repeated call therefore
            // rebuilds the set instead of failing on duplicate keys in the Add calls below.
            Resources = new ResourceDictionary();


            // Colors
            var pageColor = Color.FromHex("FFFFFF"); // whiteish

            var recordColor1 = Color.FromHex("F2F2F4"); // grayish white
            var recordColor2 = Color.FromHex("F7F7F7"); // whiter

            var textColor = Color.FromHex("666666"); // dark gray

            // Buttons, the error panel and the record divider all use this value, so their
            // backgrounds always match.
            var barBackgroundColor = Constants.BarBackgroundColor;
            var barTextColor = Color.FromHex("FFFFFF"); // white
            var entryColor = Color.FromHex("E4E4E4"); // light gray 2

            // Used only as the button corner radius; no spacing here uses it.
            var gapDim = 5;
            var fontSizeStd = 13;
            var fontSizeSmall = 11;


            // Setup Styles
            var pStyle = new Style(typeof(Page))
            {
                Setters = {
                    new Setter { Property = Page.BackgroundColorProperty, Value = pageColor },
                }
            };
            this.Resources.Add("pageStyle", pStyle);


            // Buttons take the bar colors: bar text on bar background, bold at the standard size,
            // with corners rounded by gapDim (5).
            var bStyle = new Style(typeof(Button))
            {
                Setters = {
                    new Setter { Property = Button.TextColorProperty, Value = barTextColor },
                    new Setter { Property = Button.BackgroundColorProperty, Value = barBackgroundColor },
                    new Setter { Property = Button.FontSizeProperty, Value = fontSizeStd },
                    new Setter { Property = Button.CornerRadiusProperty, Value = gapDim },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                }
            };
            this.Resources.Add("buttonStyle", bStyle);


            var labelStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = textColor },
                    new Setter { Property = Label.FontSizeProperty, Value = fontSizeStd },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None },
                }
            };
            // Registered under the title key even though the variable is named labelStyle. It is
            // the plain, non-bold label at size 13.
            this.Resources.Add("labelTitleStyle", labelStyle);

            var labelParagraphStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = textColor },
                    new Setter { Property = Label.FontSizeProperty, Value = fontSizeSmall },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None },
                }
            };
            this.Resources.Add("labelParagraphStyle", labelParagraphStyle);

            // Same as the title style except bold. labelRecordStyle below inherits it unchanged.
            var labelTitleInputStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = textColor },
                    new Setter { Property = Label.FontSizeProperty, Value = fontSizeStd },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                }
            };
            this.Resources.Add("labelTitleInputStyle", labelTitleInputStyle);

            // Adds no setters, so a link label looks exactly like a paragraph: size 11, dark gray,
            // not bold.
            var labelLinkStyle = new Style(typeof(Label))
            {
                BasedOn = labelParagraphStyle
            };
            this.Resources.Add("labelLinkStyle", labelLinkStyle);

            // Inherits the size-11 paragraph settings and overrides only the text color with
            // barTextColor, so the text stands out on the bar-colored errorMsgStyle panel.
            var labelErrorParagraphStyle = new Style(typeof(Label))
            {
                BasedOn = labelParagraphStyle,
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = barTextColor }
                }
            };
            this.Resources.Add("labelErrorParagraphStyle", labelErrorParagraphStyle);

            var labelRecordStyle = new Style(typeof(Label))
            {
                BasedOn = labelTitleInputStyle
            };
            this.Resources.Add("labelRecordStyle", labelRecordStyle);

            var eStyle = new Style(typeof(Entry))
            {
                Setters = {
                    new Setter { Property = Entry.TextColorProperty, Value = textColor },
                    new Setter { Property = Entry.BackgroundColorProperty, Value = entryColor },
                    new Setter { Property = Entry.FontSizeProperty, Value = fontSizeStd },
                    new Setter { Property = Entry.FontAttributesProperty, Value = FontAttributes.None },
                }
            };
            this.Resources.Add("entryStyle", eStyle);


            var pickerStyle = new Style(typeof(Picker))
            {
                Setters = {
                    new Setter { Property = Picker.BackgroundColorProperty, Value = entryColor },
                }
            };
            this.Resources.Add("pickerStyle", pickerStyle);


            // A box 1 unit high, filled with the entry gray, serves as a thin divider. Its width
            // is left to the layout.
            var horizontalLineStyle = new Style(typeof(BoxView))
            {
                Setters = {
                    new Setter { Property = BoxView.HeightRequestProperty, Value = 1 },
                    new Setter { Property = BoxView.BackgroundColorProperty, Value = entryColor },
                }
            };
            this.Resources.Add("horizontalLineStyle", horizontalLineStyle);


            // The panel starts hidden and appears only when code sets IsVisible to true on it. A
            // locally set value takes precedence over this style setter.
            var errorMsgStyle = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter { Property = StackLayout.BackgroundColorProperty, Value = barBackgroundColor },
                    new Setter { Property = StackLayout.IsVisibleProperty, Value = false },
                }
            };
            this.Resources.Add("errorMsgStyle", errorMsgStyle);

            // The two record styles differ only in background color, offering a choice of two
            // tints for record rows.
            var recordColor1Style = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter { Property = StackLayout.BackgroundColorProperty, Value = recordColor1 },
                }
            };
            this.Resources.Add("recordColor1Style", recordColor1Style);
            var recordColor2Style = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter { Property = StackLayout.BackgroundColorProperty, Value = recordColor2 },
                }
            };
            this.Resources.Add("recordColor2Style", recordColor2Style);


            // A short accent bar, 20 wide and 3 high, in the bar color. It is pinned to the start
            // edge instead of stretching.
            var recordHorizontalLineStyle = new Style(typeof(BoxView))
            {
                Setters = {
                    new Setter { Property = BoxView.HeightRequestProperty, Value = 3 },
                    new Setter { Property = BoxView.WidthRequestProperty, Value = 20 },
                    new Setter { Property = BoxView.HorizontalOptionsProperty, Value = LayoutOptions.Start },
                    new Setter { Property = BoxView.BackgroundColorProperty, Value = barBackgroundColor },
                }
            };
            this.Resources.Add("recordHorizontalLineStyle", recordHorizontalLineStyle);
        }
    }
}
