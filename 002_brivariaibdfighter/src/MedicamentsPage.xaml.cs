/*
 * Records a medicament intake, either from a medicament picker plus an amount picker or by tapping
 * one of the recent selections listed below them. The constructor fills both pickers from the
 * database list and a fixed amount range, then builds one tappable row per stored last selection.
 * Both paths end in ProcessEntry, which writes the drug fields into the shared UserRecord, saves
 * the choice as a recent selection, posts the record and returns the detail view to its root.
 * OnAppearing sends the user back to root when the medicament list is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using brivaria.ibdfighter.Helper;
using Xamarin.Forms;
using brivaria.ibdfighter.TxtResources;

namespace brivaria.ibdfighter
{
    public partial class MedicamentsPage : ContentPage
    {
        //------------------------------- VARIABLES ---------------------
        UserRecord record;
        /// <summary>
        /// MedicamentsPicker gets its entries in this collection's order, so picker index n refers
        /// to ListMedicament[n].
        /// </summary>
        ObservableCollection<list_medicament> ListMedicament;
        //------------------------------------------------------ EVENTS ------------------------------------------
        public MedicamentsPage(UserRecord item)
        {
            // Any setup exception is only reported and swallowed, so the page may show partly
            // built; OnAppearing catches the empty-picker case.
            try
            {
                record = item;

                //------------------------------------------ Constructor----------------------------------------
                InitializeComponent();

                ButtonSend.Clicked += ButtonSend_Clicked;

                // Amounts run from 50 to 1000 in steps of 50, giving 20 entries; index 3
                // preselects "200".
                for (int i = 50; i < 1050; i += 50)
                {
                    AmountPicker.Items.Add(i.ToString());
                }
                AmountPicker.SelectedIndex = 3;

                //--------------------------1. Panel ----------------------------------------
                ListMedicament = new ObservableCollection<list_medicament>(AppCore.Database.GetListMedicament());


                foreach (list_medicament item1 in ListMedicament)
                {
                    MedicamentsPicker.Items.Add(item1.getText());
                }
                MedicamentsPicker.SelectedIndex = 0;

                //----------------------last selections
                int i2 = 0;
                // Reads the recent selections under the same key ProcessEntry writes, limited by
                // HistoryLevel.
                List<LastSelectionItem> temp = App.apc.ReadLastActiveSelection("MedicamentsLastSelection", App.settings.HistoryLevel);

                // With no history the whole recent-values section is hidden.
                if (temp.Count == 0)
                {
                    LastValues.IsVisible = false;
                }
                else
                {
                    // Each selection becomes one row in column 0 of lastValuesGrid at row i2; even
                    // rows use scaleColor1Style and odd rows scaleColor2Style, so shading
                    // alternates.
                    foreach (LastSelectionItem item2 in temp)
                    {
                        //-------------inner StackLayout
                        StackLayout stackLayout = new StackLayout
                        {

                            Padding = new Thickness(20, 11, 0, 11),
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 17,
                            Style = i2 % 2 == 1 ? (Style)Application.Current.Resources["scaleColor2Style"] : (Style)Application.Current.Resources["scaleColor1Style"]
                        };
                        //label left
                        Label labelDate = new Label
                        {
                            Text = item2.FullText,
                            VerticalOptions = LayoutOptions.Center,
                            Style = (Style)Application.Current.Resources["labelParagraphStyle"]
                        };
                        stackLayout.Children.Add(labelDate);


                        StackLayout temp2 = stackLayout;
                        //tapping
                        var stackLayoutGestureRecognizerTemp = new TapGestureRecognizer();
                        // The foreach variable is fresh per iteration, so each row's handler
                        // re-posts its own stored selection, including its stored measure.
                        stackLayoutGestureRecognizerTemp.Tapped += (s, e) =>
                        {
                            ProcessEntry(item2.Id, item2.Amount, item2.Measure, item2.Text);
                        };

                        temp2.GestureRecognizers.Add(stackLayoutGestureRecognizerTemp);

                        lastValuesGrid.Children.Add(temp2, 0, i2);
                        i2++;
                    }
                }

                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (Exception ex)
            {
                App.apc.PostException("MedicamentsPage::MedicamentsPage:Exception " + ex.ToString());
            }


        }



        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // An empty picker means no medicament list could be loaded; the alert is awaited
            // before leaving the page.
            if (MedicamentsPicker.Items.Count == 0)
            {
                await DisplayAlert("Error", TxtResource.txt_error_unable_to_get_lists, "OK");
                await Navigation.PopToRootAsync();
            }
        }

        void ButtonSend_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The selected amount text is parsed back to an int; entries made here always use
                // "mg".
                ProcessEntry(ListMedicament[MedicamentsPicker.SelectedIndex].item_id, Convert.ToInt32(AmountPicker.Items[AmountPicker.SelectedIndex]), "mg", ListMedicament[MedicamentsPicker.SelectedIndex].getText());
            }
            catch (Exception ex)
            {
                App.apc.PostException("MedicamentsPage::ButtonSend_Clicked:Exception " + ex.ToString());
            }
        }

        /// <summary>
        /// Sets the drug flag, id and amount on the shared record, then stores the selection for
        /// the next visit's history, marks drugs as the source category and posts the record.
        /// Measure and name are kept only in the history item. Finally it pops the detail stack to
        /// root and closes the menu; the cast assumes the main page is a MainPage.
        /// </summary>
        void ProcessEntry(int itemId, int amount, string measure, string name)
        {
            record.DrugsEvent = true;
            record.DrugsId = itemId;
            record.DrugsAmount = amount;

            LastSelectionItem item = new LastSelectionItem
            {
                Text = name,
                Id = itemId,
                Amount = amount,
                Measure = measure
            };

            App.apc.WriteLastActiveSelection("MedicamentsLastSelection", App.settings.HistoryLevel, item);

            App.apc.GoingFrom = Category.drugs;
            App.apc.PostRecord(record, Category.drugs);
            ((MainPage)Application.Current.MainPage).Detail.Navigation.PopToRootAsync();
            ((MainPage)Application.Current.MainPage).IsPresented = false;
        }
    }
}
