/*
 * Builds a sport selection page. The constructor fills one grid with rows for recent selections
 * read through App.apc, and another with the sports returned by AppCore.Database.GetListSport.
 * Tapping any row calls ProcessEntry, which marks the shared UserRecord as a sport event with the
 * chosen id, saves the choice as a recent selection, and opens SportPage2 with the same record.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace brivaria.ibdfighter
{
	[XamlCompilation(XamlCompilationOptions.Compile)]

	public partial class SportPage : ContentPage
	{
		private UserRecord record;
		/// <summary>
		/// Replaced in the constructor by a copy of the database list; rows are built from it once,
		/// so later changes to this collection do not update the grid.
		/// </summary>
		private ObservableCollection<list_sport> ListSport = new ObservableCollection<list_sport>();

		public SportPage(UserRecord item)
		{
			try
			{
				record = item;

				InitializeComponent();

				// Generate Last Selection
				int counter_sport = 0;
				// Each counter is both the grid row index and the style parity: rows 0, 1, 2 get
				// scaleColor1Style, scaleColor2Style, scaleColor1Style.
				int counter = 0;

				List<brivaria.ibdfighter.Helper.LastSelectionItem> liSelItems = App.apc.ReadLastActiveSelection("SportLastSelection", App.settings.HistoryLevel);

				if (liSelItems.Count == 0)
					LastValues.IsVisible = false;
				else
				{
					foreach (brivaria.ibdfighter.Helper.LastSelectionItem Item in liSelItems)
					{
							StackLayout sl = new StackLayout
							{
								Padding = new Thickness(20, 11, 0, 11),
								Orientation = StackOrientation.Horizontal,
								Spacing = 17,
								Style = (counter%2 == 1) ? (Style)Application.Current.Resources["scaleColor2Style"] : (Style)Application.Current.Resources["scaleColor1Style"],
								Children =
								{
									new Label
									{
										Text = Item.FullText,
										VerticalOptions = LayoutOptions.Center,
										Style = (Style)Application.Current.Resources["labelParagraphStyle"]
									}
								}
							};
							TapGestureRecognizer TGR8 = new TapGestureRecognizer();
							// Each foreach iteration has its own Item variable, so every row's
							// handler keeps that row's Id and Text.
							TGR8.Tapped += (s, e) => { this.ProcessEntry(Item.Id, Item.Text); };
							sl.GestureRecognizers.Add(TGR8);

							lastValuesGrid.Children.Add(sl, 0, counter++);
					}
				}

				// Generate List
				ListSport = new ObservableCollection<list_sport>(AppCore.Database.GetListSport());

				foreach (list_sport item2 in ListSport)
				{
					StackLayout sl = new StackLayout
				    {
						Padding = new Thickness(20, 11, 0, 11),
						Orientation = StackOrientation.Horizontal,
						Spacing = 17,
						Style = (counter_sport%2 == 1) ? (Style)Application.Current.Resources["scaleColor2Style"] : (Style)Application.Current.Resources["scaleColor1Style"],
						Children =
						{
							new Label
							{
								Text = item2.getText(),
								VerticalOptions = LayoutOptions.Center,
								Style = (Style)Application.Current.Resources["labelParagraphStyle"]
							}
						}
					};
					TapGestureRecognizer TGR8 = new TapGestureRecognizer();
					// The label text is passed as the name, so the same text is stored in the
					// recent-selection history.
					TGR8.Tapped += (s, e) => { this.ProcessEntry(item2.item_id, item2.getText()); };
					sl.GestureRecognizers.Add(TGR8);

					sportsGrid.Children.Add(sl, 0, counter_sport++);
				}
				App.apc.GA_TrackScreen(this.ToString());
			}
			catch (Exception ex)
			{
				// Errors are reported and swallowed, so the page still shows whatever rows were
				// added before the failure.
				App.apc.PostException("SportPage::SportPage:Exception " + ex.ToString());
			}
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// ListSport stays empty if the constructor threw before the list was loaded.
			if (ListSport.Count == 0)
			{
				await DisplayAlert("Error", TxtResources.TxtResource.txt_error_unable_to_get_lists, "OK");
				await Navigation.PopToRootAsync();
			}
		}

		/// <summary>
		/// Called from tap handlers that cannot await it, so every exception must be caught here.
		/// </summary>
		private async void ProcessEntry(int itemId, String name)
		{
			try
			{
				// This is the same object handed to SportPage2, so the sport choice travels with
				// it.
				record.SportEvent = true;
				record.SportId = itemId;

				// Remember the last selection
				brivaria.ibdfighter.Helper.LastSelectionItem newItem = new brivaria.ibdfighter.Helper.LastSelectionItem();
				newItem.Text = name;
				newItem.Id = itemId;
				newItem.Amount = 0;
				newItem.Measure = "";

				// Saved before navigating; if this write throws, the push below is skipped.
				App.apc.WriteLastActiveSelection("SportLastSelection", App.settings.HistoryLevel, newItem);

				await App.apc.PushAsync(Navigation, new SportPage2(record));
			}
			catch (Exception ex)
			{
				App.apc.PostException("SportPage::ProcessEntry:Exception " + ex.ToString());
			}
		}
	}
}
