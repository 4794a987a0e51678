/*
 * Builds the whole profile page view tree in code: a scrolling vertical stack holding the e-mail
 * row with a logout link, account links, personal detail rows and a grid of body measurements.
 * InitializeComponent composes it from top to bottom. Static helpers translate text keys, fetch
 * named styles from the application resources and assemble the repeated link, icon-row and
 * measurement shapes. Value labels are created without text and kept in fields along with the link
 * layouts. Those fields stay null until InitializeComponent has run.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using brivaria.ibdfighter.TxtResources;

namespace brivaria.ibdfighter 
{	
	public partial class MainProfilePage : ContentPage
	{	
		/// <summary>
		/// Two-column grid that puts the e-mail label on the left and the logout link on the right.
		/// </summary>
		private Grid MainGrid4;
		/// <summary>
		/// Only the unit labels get text here (translated centimetre and kilogram keys). The other
		/// labels are created empty.
		/// </summary>
		private Label label_email, label_gender, label_disease, label_treatment, label_height, label_heightunit, label_weight, label_weightunit, label_age;
		/// <summary>
		/// Each is a label stacked above an underline BoxView. The three besides Logout come from
		/// LinkLayout.
		/// </summary>
		private StackLayout Logout, changepwd, manageSubscription, changeDetails;

		private void InitializeComponent ()
		{
			Title = Translated ("txt_pageheader_mainprofilepage");
			// An empty back-button title means pages pushed from this one show no text next to
			// their back arrow.
			NavigationPage.SetBackButtonTitle (this, "");
			NavigationPage.SetTitleIcon (this, "navbar_icon.png");
			// Every ResourceStyle call needs the key to exist in the application resources (see
			// ResourceStyle).
			Style = ResourceStyle ("pageStyle");

			// Thickness takes left, top, right, bottom, so this is 45 on each side, 29 on top and
			// 40 at the bottom.
			var mainLayout = new StackLayout {
				Spacing = 22,
				Padding = new Thickness (45, 29, 45, 40)
			};

			// Page heading
			var headerLayout = new StackLayout {
				Spacing = 22,
				Padding = new Thickness (0, 0, 0, 5),
				HorizontalOptions = LayoutOptions.Start
			};
			headerLayout.Children.Add (new Label {
				Text = Translated ("txt_my_profile"),
				Style = ResourceStyle ("labelHPTitleStyle")
			});
			mainLayout.Children.Add (headerLayout);

			// E-mail with logout link
			var emailLayout = new StackLayout { Spacing = 5 };
			emailLayout.Children.Add (new Label {
				Text = Translated ("txt_your_email"),
				Style = ResourceStyle ("labelParagraphStyle")
			});

			MainGrid4 = new Grid {
				ColumnSpacing = 0,
				RowSpacing = 0,
				Padding = new Thickness (0, 0, 0, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			MainGrid4.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1, GridUnitType.Star) });
			// Star widths 70 and 30 split the row proportionally. On a 300-unit-wide grid the
			// e-mail column gets 210 and the logout column 90.
			MainGrid4.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (70, GridUnitType.Star) });
			MainGrid4.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (30, GridUnitType.Star) });

			label_email = new Label { Style = ResourceStyle ("labelTitleInputStyle") };
			var emailColumn = new StackLayout { VerticalOptions = LayoutOptions.StartAndExpand };
			emailColumn.Children.Add (label_email);
			// Grid.Children.Add takes the column before the row, so this is column 0, row 0.
			MainGrid4.Children.Add (emailColumn, 0, 0);

			Logout = new StackLayout ();
			Logout.Children.Add (new Label {
				Text = Translated ("txt_logout"),
				Style = ResourceStyle ("labelMainLinkStyle")
			});
			Logout.Children.Add (new BoxView { Style = ResourceStyle ("horizontalUnderlineStyle") });
			// End alignment pushes the logout link against the right edge of its 30% column.
			var logoutColumn = new StackLayout {
				Padding = new Thickness (0, 0, 0, 0),
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.End
			};
			logoutColumn.Children.Add (Logout);
			MainGrid4.Children.Add (logoutColumn, 1, 0);

			emailLayout.Children.Add (MainGrid4);
			mainLayout.Children.Add (emailLayout);

			// Account links
			changepwd = LinkLayout ("txt_change_your_password", new Thickness (0, 0, 0, 0));
			mainLayout.Children.Add (changepwd);

			manageSubscription = LinkLayout ("txt_manage_subscription", new Thickness (0, 0, 0, 0));
			mainLayout.Children.Add (manageSubscription);

			mainLayout.Children.Add (new BoxView { Style = ResourceStyle ("horizontalLineStyle") });

			mainLayout.Children.Add (new Label {
				Text = Translated ("txt_this_data_helps"),
				Style = ResourceStyle ("labelParagraphStyle")
			});

			// Personal details
			label_gender = new Label { Style = ResourceStyle ("labelTitleInputStyle") };
			// Only the first detail row has 10 units of top padding, which adds a gap after the
			// explanatory paragraph.
			mainLayout.Children.Add (DetailRow ("ic_gender.png", "txt_gender", label_gender, new Thickness (0, 10, 0, 5)));

			label_disease = new Label { Style = ResourceStyle ("labelTitleInputStyle") };
			mainLayout.Children.Add (DetailRow ("ic_disease.png", "txt_illness", label_disease, new Thickness (0, 0, 0, 5)));

			label_treatment = new Label { Style = ResourceStyle ("labelTitleInputStyle") };
			mainLayout.Children.Add (DetailRow ("ic_medicaments.png", "txt_treatment", label_treatment, new Thickness (0, 0, 0, 5)));

			// Body measurements
			var measureGrid = new Grid {
				ColumnSpacing = 0,
				RowSpacing = 22
			};
			// Both rows and both columns use equal star sizes, giving a 2x2 grid of equal cells.
			measureGrid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1, GridUnitType.Star) });
			measureGrid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1, GridUnitType.Star) });
			measureGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) });
			measureGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) });

			label_height = new Label { Style = ResourceStyle ("labelTitleInputStyle") };
			label_heightunit = new Label {
				Text = Translated ("txt_cm"),
				Style = ResourceStyle ("labelTitleInputStyle")
			};
			// Height goes in column 0, row 0, weight in column 1, row 0, and age in column 0, row
			// 1.
			measureGrid.Children.Add (MeasureCell ("txt_height", label_height, label_heightunit), 0, 0);

			label_weight = new Label { Style = ResourceStyle ("labelTitleInputStyle") };
			label_weightunit = new Label {
				Text = Translated ("txt_kg"),
				Style = ResourceStyle ("labelTitleInputStyle")
			};
			measureGrid.Children.Add (MeasureCell ("txt_weight", label_weight, label_weightunit), 1, 0);

			label_age = new Label { Style = ResourceStyle ("labelTitleInputStyle") };
			var yearsLabel = new Label {
				Text = Translated ("txt_years"),
				Style = ResourceStyle ("labelTitleInputStyle")
			};
			measureGrid.Children.Add (MeasureCell ("txt_age", label_age, yearsLabel), 0, 1);

			// The bottom-right cell gets an empty layout and stays blank.
			measureGrid.Children.Add (new StackLayout { Spacing = 5 }, 1, 1);

			var measureColumn = new StackLayout {
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start
			};
			measureColumn.Children.Add (measureGrid);

			// IconGrid leaves column 1 free, so the measurements line up with the text of the
			// detail rows above.
			var measureRow = IconGrid ("ic_measure.png");
			measureRow.Children.Add (measureColumn, 1, 0);

			var measureLayout = new StackLayout { Padding = new Thickness (0, 0, 0, 5) };
			measureLayout.Children.Add (measureRow);
			mainLayout.Children.Add (measureLayout);

			// Edit link
			changeDetails = LinkLayout ("txt_change_your_details", new Thickness (0, 15, 0, 3));
			mainLayout.Children.Add (changeDetails);

			var contentLayout = new StackLayout ();
			contentLayout.Children.Add (mainLayout);

			// The scroll view lets the page scroll when the stacked content is taller than the
			// screen.
			Content = new ScrollView { Content = contentLayout };
		}

		/// <summary>
		/// Resolves a text key in code by calling the translate markup extension's ProvideValue
		/// directly. It passes no service provider and casts the result to string.
		/// </summary>
		private static string Translated (string key)
		{
			var extension = new TranslateExtension { Text = key };
			return (string)((IMarkupExtension)extension).ProvideValue (null);
		}

		private static Style ResourceStyle (string key)
		{
			// The ResourceDictionary indexer throws KeyNotFoundException for an unknown key. The
			// cast fails if the entry is not a Style. Application.Current must already be set.
			return (Style)Application.Current.Resources[key];
		}

		/// <summary>
		/// Builds a left-aligned link: the translated label in link style above an underline
		/// BoxView. The caller chooses the padding, for example 15 on top for the edit link.
		/// </summary>
		private static StackLayout LinkLayout (string textKey, Thickness padding)
		{
			var layout = new StackLayout {
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				Padding = padding
			};
			layout.Children.Add (new Label {
				Text = Translated (textKey),
				Style = ResourceStyle ("labelMainLinkStyle")
			});
			layout.Children.Add (new BoxView { Style = ResourceStyle ("horizontalUnderlineStyle") });
			return layout;
		}

		/// <summary>
		/// Creates a one-row grid with a fixed 45-unit icon column and a star column that fills the
		/// rest. The icon is 22 units high and sits top-left. Callers add their content at column
		/// 1, row 0.
		/// </summary>
		private static Grid IconGrid (string icon)
		{
			var grid = new Grid { ColumnSpacing = 0 };
			grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (45) });
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) });

			var iconLayout = new StackLayout ();
			iconLayout.Children.Add (new Image {
				Source = icon,
				HeightRequest = 22,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start
			});
			grid.Children.Add (iconLayout, 0, 0);
			return grid;
		}

		/// <summary>
		/// Puts a translated title above the given value label in the icon grid's second column.
		/// The result is wrapped in a padded stack so each row can set its own spacing.
		/// </summary>
		private static StackLayout DetailRow (string icon, string titleKey, Label valueLabel, Thickness padding)
		{
			var grid = IconGrid (icon);

			var textLayout = new StackLayout {
				Spacing = 5,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start
			};
			textLayout.Children.Add (new Label {
				Text = Translated (titleKey),
				Style = ResourceStyle ("labelParagraphStyle")
			});
			textLayout.Children.Add (valueLabel);
			grid.Children.Add (textLayout, 1, 0);

			var row = new StackLayout { Padding = padding };
			row.Children.Add (grid);
			return row;
		}

		/// <summary>
		/// Stacks a translated title above a horizontal pair of value and unit labels 5 units
		/// apart. A height of 175 would show as the height title above "175 cm".
		/// </summary>
		private static StackLayout MeasureCell (string titleKey, Label valueLabel, Label unitLabel)
		{
			var cell = new StackLayout { Spacing = 5 };
			cell.Children.Add (new Label {
				Text = Translated (titleKey),
				Style = ResourceStyle ("labelParagraphStyle")
			});

			var valueLayout = new StackLayout {
				Spacing = 5,
				Orientation = StackOrientation.Horizontal
			};
			valueLayout.Children.Add (valueLabel);
			valueLayout.Children.Add (unitLabel);
			cell.Children.Add (valueLayout);
			return cell;
		}
	}
}
