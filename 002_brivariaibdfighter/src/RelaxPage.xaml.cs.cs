/*
 * Builds a tappable list of relaxation entries for a user record. Rows for recently chosen entries
 * come first, read from the last-selection history, followed by one row per entry from the
 * database. Tapping a row of either kind calls ProcessEntry, which marks the record as a relax
 * event with the chosen id, writes the choice back to the history, posts the record and returns
 * the detail navigation to its root. OnAppearing leaves the page with an alert when the database
 * list is empty. Exceptions in building the page or processing a choice are reported through
 * PostException rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using brivaria.ibdfighter.Helper;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brivaria.ibdfighter
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RelaxPage : ContentPage
	{
		/// <summary>
		/// Kept from construction so that ProcessEntry can set the relax fields on it and post it.
		/// </summary>
		private UserRecord record;
		/// <summary>
		/// Starts as an empty collection, so the Count check in OnAppearing still works if the
		/// constructor throws before the database read, and then shows the alert.
		/// </summary>
		private ObservableCollection<list_relax> ListRelax = new ObservableCollection<list_relax>();

		public RelaxPage(UserRecord item)
		{
			try
			{
				this.record = item;
				InitializeComponent();

				// i and j are the row indexes for relaxGrid and lastValuesGrid. Their parity
				// alternates the row styles: row 0 gets scaleColor1Style, row 1 scaleColor2Style,
				// row 2 scaleColor1Style again.
				int i = 0;
				int j = 0;

                // Add last selections
                List<LastSelectionItem> itemList = App.apc.ReadLastActiveSelection("RelaxLastSelection", App.settings.HistoryLevel);

                // With an empty history, the whole last-values section is hidden instead of
                // showing an empty grid.
                if (itemList.Count == 0)
                    LastValues.IsVisible = false;
                else
                {
                    foreach (LastSelectionItem item_r in itemList)
                    {
                        StackLayout hlf = new StackLayout
                        {
                            Padding = new Thickness(20, 11, 0, 11),
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 17,
                            Style = (j % 2 == 1) ? (Style)Application.Current.Resources["scaleColor2Style"] :
                                                   (Style)Application.Current.Resources["scaleColor1Style"],
                            Children = {
                                new Label {
                                    Text = item_r.FullText,
                                    VerticalOptions = LayoutOptions.Center,
                                    Style = (Style)Application.Current.Resources["labelParagraphStyle"]
                                }
                            }
                        };

                        // item_r is the foreach variable, which C# scopes per iteration, so each
                        // tap command captures its own row's item rather than the last one.
                        hlf.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = new Command(() => ProcessEntry(item_r.Id, item_r.Text))
                        });

                        lastValuesGrid.Children.Add(hlf, 0, j);
                        j++;
                    }
                }

                // Add all relax entries
                this.ListRelax = new ObservableCollection<list_relax>(AppCore.Database.GetListRelax());
				foreach (list_relax item_r in ListRelax)
				{
					StackLayout hlf = new StackLayout
					{
						Padding = new Thickness(20, 11, 0, 11),
						Orientation = StackOrientation.Horizontal,
						Spacing = 17,
						Style = (i % 2 == 1) ? (Style)Application.Current.Resources["scaleColor2Style"]:
											   (Style)Application.Current.Resources["scaleColor1Style"],
						Children = {
							new Label {
                                Text = item_r.getText(),
								VerticalOptions = LayoutOptions.Center,
								Style = (Style)Application.Current.Resources["labelParagraphStyle"]
							}
						}
					};

					hlf.GestureRecognizers.Add(new TapGestureRecognizer
					{
						Command = new Command(() => ProcessEntry(item_r.item_id, item_r.getText()))
					});

					relaxGrid.Children.Add(hlf, 0, i);
					i++;
				}

				App.apc.GA_TrackScreen(this.ToString());
			}
			catch (Exception e)
			{
				App.apc.PostException("RelaxPage::RelaxPage:Exception " + e.ToString());
			}
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// Show alert - no relax values
			if (ListRelax.Count == 0)
			{
				await DisplayAlert("Error", brivaria.ibdfighter.TxtResources.TxtResource.txt_error_unable_to_get_lists, "OK");
				// Popping to the root keeps the user from staying on a page with nothing to tap.
				await Navigation.PopToRootAsync();
			}
		}

		private void ProcessEntry(int itemId, string name)
		{
			try
			{
				record.RelaxEvent = true;
				record.RelaxId = itemId;

                LastSelectionItem lastSelection = new LastSelectionItem
                {
                    Text = name,
                    Id = itemId,
                    Amount = 0,
                    Measure = ""
                };
                // Uses the same key the constructor reads, so this choice shows among the last
                // selections the next time the page opens.
                App.apc.WriteLastActiveSelection("RelaxLastSelection", App.settings.HistoryLevel, lastSelection);

                // store record
                App.apc.GoingFrom = Category.relax;
                App.apc.PostRecord(record, Category.relax);
				((NavigationPage)((MainPage)Application.Current.MainPage).Detail).Navigation.PopToRootAsync();
				((MainPage)Application.Current.MainPage).IsPresented = false;
			}
			catch (Exception e)
			{
				App.apc.PostException("RelaxPage::ProcessEntry:Exception " + e.ToString());
			}
		}
	}
}
