/*
 * Builds a symptom picker with two tappable lists: recently chosen symptoms from the
 * "SymptomLastSelection" history, and the full symptom list from the database. Tapping any row
 * calls ProcessEntry, which marks the chosen symptom on the UserRecord passed in, writes it back
 * to the history, and opens the next page. The same record object is handed on to that page.
 */
namespace brivaria.ibdfighter
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	
	public partial class SymptomPage1 : ContentPage
	{
		private UserRecord record;
		private ObservableCollection<list_symptom> ListSymptom;
		public SymptomPage1(UserRecord item)
		{
			try
			{
				record = item;
				this.InitializeComponent();
				int i = 0;
				int j = 0;
				// This reads the same key and HistoryLevel that ProcessEntry writes with, so a
				// symptom tapped now appears here next time.
				List<brivaria.ibdfighter.Helper.LastSelectionItem> la = App.apc.ReadLastActiveSelection("SymptomLastSelection", App.settings.HistoryLevel);
				// first section
				if (la.Count == 0)
				{
					// With no history, the recent section is hidden rather than shown empty.
					LastValues.IsVisible = false;
				}
				else
				{
					foreach (brivaria.ibdfighter.Helper.LastSelectionItem l in la)
					{
						// Rows alternate styles by index: row 0 uses scaleColor1Style, row 1
						// scaleColor2Style, row 2 scaleColor1Style again.
						StackLayout ls = new StackLayout
						{
							Padding = new Thickness(20, 11, 0, 11),
							Orientation = StackOrientation.Horizontal,
							Spacing = 17,
							Style = (j % 2 == 1) ? (Style)Application.Current.Resources["scaleColor2Style"] : (Style)Application.Current.Resources["scaleColor1Style"],

							Children = {
								new Label {
									Text = l.FullText,
									VerticalOptions = LayoutOptions.Center,
									Style = (Style)Application.Current.Resources["labelParagraphStyle"],
								}
							},
							GestureRecognizers =
								{
									new TapGestureRecognizer
									{
										Command = new Command(() =>{
											// Each loop pass has its own l, so every row's tap
											// sends that row's Id and Text.
											this.ProcessEntry(l.Id, l.Text);
										}, () =>{return true;})
									}
								}
						};

						// j is both the grid row and the style parity, so it rises once per added
						// row.
						lastValuesGrid.Children.Add(ls, 0, j);

						j++;
					}
				}


				// second section
				ListSymptom = new ObservableCollection<list_symptom>(AppCore.Database.GetListSymptom());

				foreach (list_symptom i_it in ListSymptom)
				{
					StackLayout ls = new StackLayout
					{
						Padding = new Thickness(20, 11, 0, 11),
						Orientation = StackOrientation.Horizontal,
						Spacing = 17,
						Style = (i % 2 == 1) ? (Style)Application.Current.Resources["scaleColor2Style"] : (Style)Application.Current.Resources["scaleColor1Style"],

						Children = {
							new Label { 
								Text = i_it.getText(), 
								VerticalOptions = LayoutOptions.Center,
								Style = (Style)Application.Current.Resources["labelParagraphStyle"],
							}
						},
						GestureRecognizers =
							{
								new TapGestureRecognizer
								{
									Command = new Command(() =>{
										this.ProcessEntry(i_it.item_id, i_it.getText());
									}, () =>{return true;})
								}
							}
					};
					// A separate counter i makes this grid start at row 0 whatever the history
					// count.
					symptomesGrid.Children.Add(ls, 0, i);

					i++;
				}
				App.apc.GA_TrackScreen(this.ToString());
			}
			catch (Exception ex)
			{
				// A failure here is logged and leaves the page partly built instead of escaping
				// the constructor.
				App.apc.PostException("SymptomPage1::SymptomPage1:Exception " + ex.ToString());
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		private async void ProcessEntry(int itemId, string name)
		{
			// The record is updated before navigation so the next page sees the choice.
			record.SymptomEvent = true;
			record.SymptomId = itemId;
			brivaria.ibdfighter.Helper.LastSelectionItem last = new brivaria.ibdfighter.Helper.LastSelectionItem()
			{
				Id = itemId,
				Text = name,
				Amount = 0,
				Measure = ""
			};
			App.apc.WriteLastActiveSelection("SymptomLastSelection", App.settings.HistoryLevel, last);
			
			// The fever symptom goes to temperature entry; all others go to SymptomPage2.
			if (itemId == Constants.FEVER_SYMPTOM_ID)
			{
				await App.apc.PushAsync(Navigation, new TemperaturePage(record));
			}
			else
			{
				await App.apc.PushAsync(Navigation, new SymptomPage2(record));
			}
		}
	}
}
