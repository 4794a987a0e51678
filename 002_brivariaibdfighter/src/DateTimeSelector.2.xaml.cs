/*
 * Builds this page's whole view tree in code, wrapped in a scroll view. The tree holds a header
 * with a record title and category icon, rows for an event that happens now or later, a hidden
 * from/to period of pickers, a continue button and an event-type area. Small static helpers create
 * the repeated pieces: check boxes, bound pickers, labelled inputs and two-column range rows. The
 * same helpers resolve translated text and shared styles from the application resources. Every
 * element kept in a field is also registered by name in the page's name scope, so it can be found
 * by its string name as well as through the field.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace brivaria.ibdfighter
{
	public partial class DateTimeSelector : ContentPage
	{
		private Grid MainGrid2;
		private BoxView HeaderLine;
		private Label recordTitle, labelNow, EventTypeLabel;
		private Image CategoryIcon;
		private StackLayout eventNow, eventNowCheck, eventLater, eventLaterCheck, eventLaterMore, fromTo, linkChangeEventType;
		private TimePicker timepick, timepick1a, timepick1b;
		private DatePicker datepick, datepick1a, datepick1b;
		private Button ButtonNext;

		/// <summary>
		/// Every field stays null until this runs, so it must come before anything reads them. It
		/// also needs Application.Current with its resources already loaded, because every style is
		/// fetched from there.
		/// </summary>
		private void InitializeComponent ()
		{
			Title = Translate ("txt_app_header");
			// An empty back-button title means a page pushed on top of this one shows no text
			// beside its back arrow.
			NavigationPage.SetBackButtonTitle (this, "");
			NavigationPage.SetTitleIcon (this, "navbar_icon.png");
			Style = ResourceStyle ("pageStyle");

			// Header: record title with a line above it, category icon on the right
			HeaderLine = new BoxView { Style = ResourceStyle ("recordHorizontalLineStyle") };
			recordTitle = new Label { Style = ResourceStyle ("labelRecordStyle") };
			var headerTitleCell = new StackLayout {
				Children = {
					new StackLayout {
						Spacing = 3,
						HorizontalOptions = LayoutOptions.Start,
						VerticalOptions = LayoutOptions.CenterAndExpand,
						Children = {
							HeaderLine,
							new StackLayout {
								Orientation = StackOrientation.Horizontal,
								Children = { recordTitle }
							}
						}
					}
				}
			};
			// The title cell sits in the first column, which takes all the width left over after
			// the fixed icon column.
			Grid.SetRow (headerTitleCell, 0);
			Grid.SetColumn (headerTitleCell, 0);

			CategoryIcon = new Image {
				HeightRequest = 35,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			var headerIconCell = new StackLayout {
				Padding = new Thickness (0),
				Children = {
					new StackLayout {
						HorizontalOptions = LayoutOptions.EndAndExpand,
						VerticalOptions = LayoutOptions.CenterAndExpand,
						Children = { CategoryIcon }
					}
				}
			};
			Grid.SetRow (headerIconCell, 0);
			Grid.SetColumn (headerIconCell, 1);

			// One star row, with one star column and one 38-unit column and no spacing. On a grid
			// 300 units wide, the title column gets 262 and the icon column 38.
			MainGrid2 = new Grid {
				ColumnSpacing = 0,
				RowSpacing = 0,
				Padding = new Thickness (0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowDefinitions = {
					new RowDefinition { Height = GridLength.Star }
				},
				ColumnDefinitions = {
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = new GridLength (38) }
				},
				Children = { headerTitleCell, headerIconCell }
			};

			var header = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness (45, 15, 45, 15),
				Style = ResourceStyle ("recordHeaderStyle"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = { MainGrid2 }
			};

			// Option: the event happens now
			eventNowCheck = CreateCheckMark (Color.FromRgb (250, 106, 47));
			labelNow = new Label { Style = ResourceStyle ("labelParagraphStyle") };
			eventNow = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness (0),
				Children = {
					eventNowCheck,
					new StackLayout {
						Spacing = 5,
						Padding = new Thickness (15, 0, 0, 0),
						Children = {
							new Label { Text = Translate ("txt_event_now"), Style = ResourceStyle ("labelTitleStyle") },
							labelNow
						}
					}
				}
			};

			// Option: the event happens later at a chosen time and date
			timepick = CreateTimePicker ();
			timepick.AutomationId = "TimePickerSelector";
			datepick = CreateDatePicker ();
			datepick.AutomationId = "DatePickerSelector";
			// Starts hidden, so the later-event pickers take no space until IsVisible is set to
			// true.
			eventLaterMore = new StackLayout {
				IsVisible = false,
				Spacing = 30,
				Padding = new Thickness (0, 20, 0, 0),
				Children = {
					CreateInputBlock ("txt_new_time", timepick),
					CreateInputBlock ("txt_new_date", datepick)
				}
			};
			eventLaterCheck = CreateCheckMark (Color.FromRgb (228, 228, 228));
			eventLater = new StackLayout {
				AutomationId = "EventLaterSelector",
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness (0, 0, 0, 30),
				Children = {
					eventLaterCheck,
					new StackLayout {
						Spacing = 5,
						Padding = new Thickness (15, 0, 0, 0),
						HorizontalOptions = LayoutOptions.Start,
						VerticalOptions = LayoutOptions.Start,
						Children = {
							new Label { Text = Translate ("txt_event_later"), Style = ResourceStyle ("labelTitleStyle") },
							eventLaterMore
						}
					}
				}
			};

			// Period with start and end
			timepick1a = CreateTimePicker ();
			// These four pickers, like timepick and datepick, bind to the same PropertyTime and
			// PropertyDate paths. Every time picker therefore shows the same source value from its
			// BindingContext, and so does every date picker.
			datepick1a = CreateDatePicker ();
			timepick1b = CreateTimePicker ();
			datepick1b = CreateDatePicker ();
			// Also starts hidden, like eventLaterMore.
			fromTo = new StackLayout {
				Spacing = 22,
				IsVisible = false,
				Children = {
					CreateRangeBlock ("txt_event_from", timepick1a, datepick1a),
					CreateRangeBlock ("txt_event_to", timepick1b, datepick1b)
				}
			};

			ButtonNext = new Button {
				AutomationId = "ButtonNextTimeSelector",
				Text = Translate ("txt_continue"),
				Style = ResourceStyle ("buttonStyle")
			};

			// Related event type and link to change it
			EventTypeLabel = new Label {
				Text = Translate ("txt_event_type_related"),
				Style = ResourceStyle ("labelParagraphStyle")
			};
			linkChangeEventType = new StackLayout {
				Padding = new Thickness (0, 8, 0, 8),
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				Children = {
					new Label { Text = Translate ("txt_change_event_type_relation"), Style = ResourceStyle ("labelMainLinkStyle") },
					new BoxView { Style = ResourceStyle ("horizontalUnderlineStyle") }
				}
			};
			var eventTypeArea = new StackLayout {
				Padding = new Thickness (0, 10, 0, 0),
				Children = {
					new StackLayout {
						Padding = new Thickness (0),
						Children = { EventTypeLabel }
					},
					linkChangeEventType
				}
			};

			// The order of the children sets the order down the page: now, later, period, button,
			// then the event-type area.
			var selection = new StackLayout {
				Spacing = 22,
				Padding = new Thickness (45, 22, 45, 40),
				Children = { eventNow, eventLater, fromTo, ButtonNext, eventTypeArea }
			};

			// Reuses a name scope already attached to the page, or attaches a new one, so that the
			// registrations below land in the scope the page exposes.
			var nameScope = NameScope.GetNameScope (this) ?? new NameScope ();
			NameScope.SetNameScope (this, nameScope);
			// Each name may appear only once in a scope. Each string matches its field's name, so
			// a lookup by name returns the same object as the field.
			RegisterName (nameScope, "MainGrid2", MainGrid2);
			RegisterName (nameScope, "HeaderLine", HeaderLine);
			RegisterName (nameScope, "recordTitle", recordTitle);
			RegisterName (nameScope, "CategoryIcon", CategoryIcon);
			RegisterName (nameScope, "eventNow", eventNow);
			RegisterName (nameScope, "eventNowCheck", eventNowCheck);
			RegisterName (nameScope, "labelNow", labelNow);
			RegisterName (nameScope, "eventLater", eventLater);
			RegisterName (nameScope, "eventLaterCheck", eventLaterCheck);
			RegisterName (nameScope, "eventLaterMore", eventLaterMore);
			RegisterName (nameScope, "timepick", timepick);
			RegisterName (nameScope, "datepick", datepick);
			RegisterName (nameScope, "fromTo", fromTo);
			RegisterName (nameScope, "timepick1a", timepick1a);
			RegisterName (nameScope, "datepick1a", datepick1a);
			RegisterName (nameScope, "timepick1b", timepick1b);
			RegisterName (nameScope, "datepick1b", datepick1b);
			RegisterName (nameScope, "ButtonNext", ButtonNext);
			RegisterName (nameScope, "EventTypeLabel", EventTypeLabel);
			RegisterName (nameScope, "linkChangeEventType", linkChangeEventType);

			// Content is assigned only after every element is built and registered. The ScrollView
			// keeps the options and the button reachable when the page is taller than the screen.
			Content = new ScrollView {
				Content = new StackLayout {
					Children = { header, selection }
				}
			};
		}

		/// <summary>
		/// Start alignment on both axes keeps the 13 by 13 box from stretching to the height or
		/// width of its row.
		/// </summary>
		private static StackLayout CreateCheckMark (Color color)
		{
			return new StackLayout {
				BackgroundColor = color,
				HeightRequest = 13,
				WidthRequest = 13,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start
			};
		}

		/// <summary>
		/// The bound time comes from whatever BindingContext the picker inherits; a context without
		/// PropertyTime leaves the picker with its own value.
		/// </summary>
		private static TimePicker CreateTimePicker ()
		{
			var picker = new TimePicker { IsEnabled = true, Style = ResourceStyle ("pickerStyle") };
			picker.SetBinding (TimePicker.TimeProperty, "PropertyTime");
			return picker;
		}

		private static DatePicker CreateDatePicker ()
		{
			var picker = new DatePicker { IsEnabled = true, Style = ResourceStyle ("pickerStyle") };
			picker.SetBinding (DatePicker.DateProperty, "PropertyDate");
			return picker;
		}

		/// <summary>
		/// Puts a translated label above any view. It is used for the later-event pickers and
		/// inside each range row.
		/// </summary>
		private static StackLayout CreateInputBlock (string labelKey, View input)
		{
			return new StackLayout {
				Spacing = 5,
				Children = {
					new Label { Text = Translate (labelKey), Style = ResourceStyle ("labelTitleInputStyle") },
					input
				}
			};
		}

		/// <summary>
		/// Builds a titled row with the time input in the left column and the date input in the
		/// right. The two star columns split the width evenly: a 300-wide row with 10 units of
		/// column spacing gives each 145.
		/// </summary>
		private static StackLayout CreateRangeBlock (string titleKey, TimePicker time, DatePicker date)
		{
			var timeCell = new StackLayout { Children = { CreateInputBlock ("txt_new_time", time) } };
			Grid.SetRow (timeCell, 0);
			Grid.SetColumn (timeCell, 0);

			var dateCell = new StackLayout { Children = { CreateInputBlock ("txt_new_date", date) } };
			Grid.SetRow (dateCell, 0);
			Grid.SetColumn (dateCell, 1);

			return new StackLayout {
				Spacing = 10,
				Children = {
					new Label { Text = Translate (titleKey), Style = ResourceStyle ("labelTitleStyle") },
					new Grid {
						ColumnSpacing = 10,
						RowSpacing = 2,
						RowDefinitions = {
							new RowDefinition { Height = GridLength.Star }
						},
						ColumnDefinitions = {
							new ColumnDefinition { Width = GridLength.Star },
							new ColumnDefinition { Width = GridLength.Star }
						},
						Children = { timeCell, dateCell }
					}
				}
			};
		}

		/// <summary>
		/// Besides registering the element, gives it a StyleId equal to its name, but only when no
		/// StyleId is set yet.
		/// </summary>
		private static void RegisterName (INameScope nameScope, string name, Element element)
		{
			nameScope.RegisterName (name, element);
			if (element.StyleId == null)
				element.StyleId = name;
		}

		/// <summary>
		/// Runs the translation markup extension directly, with a null service provider, and casts
		/// the result to string. This relies on the extension working without a provider.
		/// </summary>
		private static string Translate (string key)
		{
			var extension = new TxtResources.TranslateExtension { Text = key };
			return (string)((IMarkupExtension)extension).ProvideValue (null);
		}

		/// <summary>
		/// Reads a style from the application-wide resource dictionary. A missing key throws, and a
		/// resource of another type fails the cast.
		/// </summary>
		private static Style ResourceStyle (string key)
		{
			return (Style)Application.Current.Resources [key];
		}
	}
}
