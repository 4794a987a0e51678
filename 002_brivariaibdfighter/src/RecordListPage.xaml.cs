/*
 * Shows the user's stored records on a page with two sections: the first ten fetched records get a
 * remove icon, and the rest are grouped by day into collapsible sections. OnAppearing (only the
 * first time) or a Load more tap runs FillData on a background task. FillData fetches the records
 * and turns each JSON payload into a ListItem with a category and a detail line, using lookup
 * lists loaded in the constructor to turn stored ids into text. It splits the items between
 * deletable_data and readonly_data and calls CreateRecordsGrid. CreateRecordsGrid builds new views
 * off-screen and moves them into the page's XAML containers on the main thread. A remove tap calls
 * OnDelete and then rebuilds the views.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using brivaria.ibdfighter.Helper;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Acr.UserDialogs;

namespace brivaria.ibdfighter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecordListPage : ContentPage
    {
        /// <summary>
        /// Holds the first ten records of the last fill, each shown with a remove icon; OnDelete
        /// removes items from it and CreateRecordsGrid reads it on every rebuild.
        /// </summary>
        ObservableCollection<ListItem> deletable_data;
        /// <summary>
        /// Records after the first ten, shown grouped by day without a remove icon.
        /// </summary>
        ObservableCollection<ListItem> readonly_data;

        /// <summary>
        /// Lookup lists filled only in the constructor; FillData matches a record's id against
        /// item_id to get display text, so later database changes are not seen by this page
        /// instance.
        /// </summary>
        ObservableCollection<list_stress> ListStress;
        ObservableCollection<list_medicament> ListMedicament;
        ObservableCollection<list_drink> ListDrink;
        ObservableCollection<list_sport> ListSport;
        ObservableCollection<list_symptom> ListSymptom;
        ObservableCollection<list_relax> ListRelax;

        /// <summary>
        /// Set after the first fill so later appearances keep the current list instead of reloading
        /// it.
        /// </summary>
        private bool bOnAppeared;

        /// <summary>
        /// Passed to GetUserRecords and also used as the cap on day sections in CreateRecordsGrid;
        /// starts at 40 and grows by 30 with each Load more tap.
        /// </summary>
        private int iRecCount = 40;

        public RecordListPage()
        {
            try
            {

                // Must run first, because the named elements wired below (delColapsedChapter,
                // delExpandedChapter, loadMore) are created by InitializeComponent.
                InitializeComponent();

                readonly_data = new ObservableCollection<ListItem>();
                deletable_data = new ObservableCollection<ListItem>();
                // These lookup queries run synchronously on the calling thread while the page is
                // constructed.
                ListDrink = new ObservableCollection<list_drink>(AppCore.Database.GetListDrink());
                ListSport = new ObservableCollection<list_sport>(AppCore.Database.GetListSport());
                ListStress = new ObservableCollection<list_stress>(AppCore.Database.GetListStress());
                ListSymptom = new ObservableCollection<list_symptom>(AppCore.Database.GetListSymptom());
                ListMedicament = new ObservableCollection<list_medicament>(AppCore.Database.GetListMedicament());
                ListRelax = new ObservableCollection<list_relax>(AppCore.Database.GetListRelax());

                // The deletable section header is made of two elements, one collapsed and one
                // expanded; tapping either one swaps which is visible and shows or hides
                // delRecordsList.
                TapGestureRecognizer delRogerThat1 = new TapGestureRecognizer();
                delRogerThat1.Tapped += delColapsedChapter_Clicked;
                delColapsedChapter.GestureRecognizers.Add(delRogerThat1);

                TapGestureRecognizer delRogerThat2 = new TapGestureRecognizer();
                delRogerThat2.Tapped += delExpandedChapter_Clicked;
                delExpandedChapter.GestureRecognizers.Add(delRogerThat2);

                loadMore.Clicked += LoadMore_Clicked;

                App.apc.GA_TrackScreen(this.ToString());

            }
            catch (Exception ex)
            {
                // A failure during construction is reported and swallowed, so the page is still
                // created.
                App.apc.PostException("RecordListPage::RecordListPage:Exception " + ex.ToString());
            }
        }

        private async void LoadMore_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Raises the fetch size before refilling, e.g. 40 -> 70 -> 100; FillData clears
                // both collections and rebuilds from scratch rather than appending.
                iRecCount += 30;
                // The progress dialog is disposed, and so closed, only after FillData has finished
                // on the background task.
                using (UserDialogs.Instance.Progress(brivaria.ibdfighter.TxtResources.TxtResource.txt_processing))
                {
                    // FillData runs off the UI thread; its UI changes are marshalled through
                    // Device.BeginInvokeOnMainThread.
                    await Task.Run(async () => {
                        await FillData();
                    });
                }
            }

            catch (Exception ex)
            {
                App.apc.PostException("LoadMore_Clicked::RecordListPage:Exception " + ex.ToString());
            }
        }


        /// <summary>
        /// Expands the deletable section: hides the collapsed header and shows the expanded header
        /// and the list.
        /// </summary>
        void delColapsedChapter_Clicked(object sender, EventArgs e)
        {
            delColapsedChapter.IsVisible = false;
            delExpandedChapter.IsVisible = true;
            delRecordsList.IsVisible = true;
        }

        /// <summary>
        /// Reverse of delColapsedChapter_Clicked; collapses the deletable section.
        /// </summary>
        void delExpandedChapter_Clicked(object sender, EventArgs e)
        {
            delColapsedChapter.IsVisible = true;
            delExpandedChapter.IsVisible = false;
            delRecordsList.IsVisible = false;
        }

        /// <summary>
        /// Called from the remove icon handler in CreateRecordsGrid, which rebuilds the views right
        /// after. Only deletable_data changes, so readonly_data keeps its items until the next
        /// FillData and the deletable section shows one row fewer.
        /// </summary>
        public void OnDelete(ListItem item)
        {
            try
            {
                // Removing the item from the collection first lets the immediate rebuild drop the
                // row before the store delete has finished.
                deletable_data.Remove(item);

                UserRecord i;
                i = JsonConvert.DeserializeObject<UserRecord>(item.item.json);

                // The delete runs on a background task that is not awaited, so this method returns
                // before it finishes, and an exception thrown inside the task does not reach the
                // catch below.
                Task.Run(() =>
                {
                    App.apc.DeleteUserRecord(item.item);

                });
            }
            catch (Exception ex)
            {
                App.apc.PostException("RecordListPage::OnDelete:Exception " + ex.ToString());
            }

            // Sits outside the try, so the delete event is tracked even when the steps above
            // throw; the label is the device model and version, or "unknown" when App.platformInfo
            // is null.
            App.apc.GA_TrackEvent(App.storeService.UserGuid, "RecordDelete", App.platformInfo != null ? App.platformInfo.GetModel() + " (ver: " + App.platformInfo.GetVersion() + ")" : "unknown", "", 0);
        }

        /// <summary>
        /// async void override: the base call runs first, and only the first appearance fills the
        /// list under a progress dialog.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Later appearances return here, so after that the list is rebuilt only by Load
                // more or a delete.
                if (bOnAppeared)
                {
                    return;
                }

                using (UserDialogs.Instance.Progress(brivaria.ibdfighter.TxtResources.TxtResource.txt_processing))
                {
                    await Task.Run(async () => {
                        await FillData();
                    });
                    // Set only after FillData completes; if an exception escapes before this
                    // point, the flag stays false and the next appearance tries again.
                    bOnAppeared = true;
                }

            }
            catch (Exception ex)
            {
                App.apc.PostException("RecordListPage::OnAppearing:Exception " + ex.ToString());
            }
        }


        /// <summary>
        /// Runs on a background thread, rebuilds both collections from a fresh query and then calls
        /// CreateRecordsGrid; returns 0 in every case, including after a caught exception.
        /// </summary>
        private async Task<int> FillData()
        {
            try
            {

                // Both collections are cleared first, so a refill with a larger iRecCount replaces
                // the earlier rows instead of duplicating them.
                deletable_data.Clear();
                readonly_data.Clear();

                IEnumerable<user_record> drs = App.apc.GetUserRecords(iRecCount);

                // A null or empty result shows the noRecords panel and hides the list. FillData
                // runs inside Task.Run, so the panels are switched on the main thread.
                if (drs != null && drs.Count() > 0)
                {
                    Device.BeginInvokeOnMainThread(() => { noRecords.IsVisible = false; enteredRecords.IsVisible = true; });

                    // j counts processed records and decides below which collection each record
                    // joins.
                    int j = 0;
                    foreach (user_record data in drs)
                    {
                        UserRecord i;
                        // Each stored row carries its details as JSON; all flags and values read
                        // below come from this UserRecord.
                        i = JsonConvert.DeserializeObject<UserRecord>(data.json);

                        // prepare data for output

                        // common for any category
                        ListItem itm = new ListItem();
                        // RawDateTime holds only the local date and is used as the day-group key.
                        // DateTime is the short local time ("t"), and DateTimeFull is the local
                        // short date plus time ("g"), both in the current culture.
                        itm.RawDateTime = InterfaceHelper.FromUnixTimeSeconds(i.EventTimestamp).Date;
                        itm.DateTime = InterfaceHelper.FromUnixTimeSeconds(i.EventTimestamp).ToLocalTime().ToString("t");
                        itm.DateTimeFull = InterfaceHelper.FromUnixTimeSeconds(i.EventTimestamp).ToLocalTime().ToString("g");

                        // for category
                        string txtCat = "";
                        // If no event flag is set, both strings stay empty and the row shows a
                        // blank category and detail.
                        string txtRec = "";
                        //Toilet
                        if (i.ToiletEvent)
                        {
                            // Toilet and stress form an if/else-if pair, but every later category
                            // uses a separate if, so when several flags are set the last matching
                            // block wins; e.g. a record with ToiletEvent and DrinkEvent shows as
                            // drink.
                            txtCat = brivaria.ibdfighter.TxtResources.TxtResource.txt_record_category_toilet; // "Toilet";
                            // Example: consistence 3 and blood 1 give "<stiffness text> 3/5,
                            // <blood text> 1/5".
                            txtRec = brivaria.ibdfighter.TxtResources.TxtResource.txt_record_toilet_stiffness2 + " " + i.ToiletConsistence.ToString() + "/5" + ", " + brivaria.ibdfighter.TxtResources.TxtResource.txt_record_toilet_blood2 + " " + i.ToiletBlood.ToString() + "/5";
                        }
                        //stress
                        else if (i.StressEvent)
                        {
                            txtCat = brivaria.ibdfighter.TxtResources.TxtResource.txt_record_category_stress;

                            // A list lookup happens when the list holds the id; otherwise the raw
                            // id is shown. The same rule holds for drink, medicament, symptom, sport and relax.
                            if (ListStress.Any(it => it.item_id == i.StressId))
                            {
                                // First is reached only after Any found a match, so it cannot
                                // throw for a missing id; the same Any/First pairing is used for
                                // the other lookups.
                                txtRec = ListStress.Where(it => it.item_id == i.StressId).First().getText();

                            }
                            else
                            {
                                txtRec = i.StressId.ToString();
                            }
                            // The stress level is appended in both branches, e.g. "<stress text>,
                            // <level text> 4/5".
                            txtRec = txtRec + ", " + brivaria.ibdfighter.TxtResources.TxtResource.txt_record_stress_level2 + " " + i.StressLevel.ToString() + "/5";
                        }

                        //food
                        if (i.FoodEvent)
                        {
                            txtCat = brivaria.ibdfighter.TxtResources.TxtResource.txt_record_category_food;
                            // A null FoodName becomes an empty string.
                            txtRec = i.FoodName == null ? "" : i.FoodName;
                        }

                        //drink
                        if (i.DrinkEvent)
                        {
                            txtCat = brivaria.ibdfighter.TxtResources.TxtResource.txt_record_category_drink;

                            if (ListDrink.Any(it => it.item_id == i.DrinkId))
                            {
                                txtRec = ListDrink.Where(it => it.item_id == i.DrinkId).First().getText();
                            }
                            else
                            {
                                txtRec = i.DrinkId.ToString();
                            }
                        }

                        //cigarette
                        if (i.CigaretteEvent)
                        {
                            txtCat = brivaria.ibdfighter.TxtResources.TxtResource.txt_record_category_cigarette;
                            // Example: an amount of 5 gives "5 <amount text>".
                            txtRec = i.CigaretteAmount.ToString() + " " + brivaria.ibdfighter.TxtResources.TxtResource.txt_amount;
                        }

                        //Medicaments
                        if (i.DrugsEvent)
                        {
                            txtCat = brivaria.ibdfighter.TxtResources.TxtResource.txt_record_category_medicaments;
                            if (ListMedicament.Any(it => it.item_id == i.DrugsId))
                            {
                                txtRec = ListMedicament.Where(it => it.item_id == i.DrugsId).First().getText();
                            }
                            else
                            {
                                txtRec = i.DrugsId.ToString();
                            }
                        }

                        //symptom
                        if (i.SymptomEvent)
                        {
                            txtCat = brivaria.ibdfighter.TxtResources.TxtResource.txt_record_category_symptom;
                            if (ListSymptom.Any(it => it.item_id == i.SymptomId))
                            {
                                // The symptom level is appended whether the name comes from the
                                // list or from the raw id.
                                txtRec = ListSymptom.Where(it => it.item_id == i.SymptomId).First().getText() + ", " + brivaria.ibdfighter.TxtResources.TxtResource.txt_record_symptom_level2 + " " + i.SymptomLevel.ToString() + "/5";
                            }
                            else
                            {
                                txtRec = i.SymptomId.ToString() + ", " + brivaria.ibdfighter.TxtResources.TxtResource.txt_record_symptom_level2 + " " + i.SymptomLevel.ToString() + "/5";
                            }
                        }

                        //Temperature
                        if (i.TemperatureEvent)
                        {
                            txtCat = brivaria.ibdfighter.TxtResources.TxtResource.txt_record_category_temperature;
                            txtRec = i.TemperatureValue.ToString();
                        }

                        //Sleep
                        if (i.SleepEvent)
                        {
                            txtCat = brivaria.ibdfighter.TxtResources.TxtResource.txt_record_category_sleep;
                            // The duration is stop minus start in seconds; e.g. 27000 seconds
                            // prints as 07:30:00, and a span of a day or more gains a day part
                            // such as 1.02:00:00.
                            TimeSpan ts = TimeSpan.FromSeconds((i.SleepStopTimestamp - i.SleepStartTimestamp));
                            txtRec = brivaria.ibdfighter.TxtResources.TxtResource.txt_record_sleep_duration + " " + ts.ToString() + ", " + brivaria.ibdfighter.TxtResources.TxtResource.txt_record_sleep_quality2 + " " + i.SleepQuality.ToString() + "/5";
                        }

                        // weight
                        if (i.WeightEvent)
                        {
                            txtCat = brivaria.ibdfighter.TxtResources.TxtResource.txt_record_category_weight;
                            txtRec = i.WeightValue.ToString();
                        }

                        // sport
                        if (i.SportEvent)
                        {
                            txtCat = brivaria.ibdfighter.TxtResources.TxtResource.txt_record_category_sport;
                            if (ListSport.Any(it => it.item_id == i.SportId))
                            {
                                txtRec = ListSport.Where(it => it.item_id == i.SportId).First().getText();
                            }
                            else
                            {
                                txtRec = i.SportId.ToString();
                            }
                            // Same duration rule as sleep; the intensity follows after a
                            // semicolon.
                            TimeSpan ts = TimeSpan.FromSeconds((i.SportStopTimestamp - i.SportStartTimestamp));
                            txtRec = txtRec + ", " + brivaria.ibdfighter.TxtResources.TxtResource.txt_record_sport_duration + " " + ts.ToString() + "; " + brivaria.ibdfighter.TxtResources.TxtResource.txt_record_stress_intensity2 + " " + i.SportIntensity.ToString() + "/5";
                        }

                        if (i.MoodEvent)
                        {
                            txtCat = brivaria.ibdfighter.TxtResources.TxtResource.txt_record_category_mood;
                            // Mood has no lookup; only the level is shown, e.g. 3/5.
                            txtRec = i.MoodLevel.ToString() + "/5";
                        }

                        if (i.RelaxEvent)
                        {
                            txtCat = brivaria.ibdfighter.TxtResources.TxtResource.txt_record_category_relax;
                            if (ListRelax.Any(it => it.item_id == i.RelaxId))
                            {
                                txtRec = ListRelax.Where(it => it.item_id == i.RelaxId).First().getText();
                            }
                            else
                            {
                                txtRec = i.RelaxId.ToString();
                            }
                        }

                        itm.Category = txtCat;
                        itm.Details = txtRec;
                        // The original user_record is kept so OnDelete can pass it to
                        // DeleteUserRecord.
                        itm.item = data;

                        // Post-increment: j is 0..9 for the first ten records, which become
                        // deletable; the eleventh record (j = 10) and later go to readonly_data.
                        // Which records come first depends on the order GetUserRecords returns.
                        if (j++ <= 9)
                        {
                            itm.deletable = true;
                            // rev_deletable is always set to the inverse of deletable.
                            itm.rev_deletable = !itm.deletable;
                            deletable_data.Add(itm);
                        }
                        else
                        {
                            itm.deletable = false;
                            itm.rev_deletable = !itm.deletable;
                            readonly_data.Add(itm);
                        }
                    }
                }
                else
                {
                    // On an empty or null result only the panels switch; both collections are
                    // already cleared, so CreateRecordsGrid below empties the displayed sections.
                    Device.BeginInvokeOnMainThread(() => { noRecords.IsVisible = true; enteredRecords.IsVisible = false; });
                }

                // Called after both branches, so the displayed views always match the collections
                // just filled or cleared.
                CreateRecordsGrid();

            }
            catch (Exception ex)
            {
                App.apc.PostException("RecordListPage::FillData:Task.Run " + ex.ToString());
            }
            return 0;
        }


        /// <summary>
        /// Builds the whole record display into new, unattached containers and then moves their
        /// children into deletableRecordsGrid and readOnlyRecordsMasterStackLayout on the main
        /// thread. It is called from FillData on a background thread and from the remove icon tap
        /// on the UI thread.
        /// </summary>
        private void CreateRecordsGrid()
        {
            Grid deletableRecordsGrid2 = new Grid();
            StackLayout readOnlyRecordsMasterStackLayout2 = new StackLayout();

            int j = 0;

            foreach (ListItem delele_rec in deletable_data)
            {
                // Here j is the row index, so the rows alternate between scaleColor1Style and
                // scaleColor2Style.
                StackLayout recRow = new StackLayout { Padding = new Thickness(20, 11, 20, 11), Orientation = StackOrientation.Vertical, Style = j % 2 == 1 ? (Style)Application.Current.Resources["scaleColor2Style"] : (Style)Application.Current.Resources["scaleColor1Style"] };
                StackLayout c0 = new StackLayout { Orientation = StackOrientation.Horizontal };
                c0.Children.Add(new Label { Text = delele_rec.DateTimeFull, VerticalOptions = LayoutOptions.Center, Style = (Style)Application.Current.Resources["labelParagraphStyle"] });
                c0.Children.Add(new Label { Text = delele_rec.Category, VerticalOptions = LayoutOptions.Center, Style = (Style)Application.Current.Resources["labelTitleInputStyle"] });
                recRow.Children.Add(c0);
                recRow.Children.Add(new Label { Text = delele_rec.Details, VerticalOptions = LayoutOptions.Center, Style = (Style)Application.Current.Resources["labelSecondaryParagraphStyle"] });
                StackLayout c2 = new StackLayout { Padding = new Thickness(9, 11, 0, 11), Orientation = StackOrientation.Horizontal };
                // The remove icon sits in its own layout, so its tap area is separate from the
                // record text.
                c2.Children.Add(new Image { Source = "ic_remove.png", AutomationId = "RemoveRecord", HeightRequest = 17, HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.StartAndExpand });

                TapGestureRecognizer delRogerThat1 = new TapGestureRecognizer();
                // delele_rec is the foreach variable, which C# scopes per iteration, so each icon
                // removes its own record.
                delRogerThat1.Tapped += (s, e) => {

                    this.OnDelete(delele_rec);
                    // The rebuild runs synchronously inside the using, so the progress dialog
                    // closes as soon as the new views are queued; the rebuild also recreates the
                    // read-only day sections, which all return to collapsed.
                    using (UserDialogs.Instance.Progress(brivaria.ibdfighter.TxtResources.TxtResource.txt_processing))
                    {

                        this.CreateRecordsGrid();
                    }
                };
                c2.GestureRecognizers.Add(delRogerThat1);

                // Column 0 holds the record and column 1 the icon; both share row j.
                deletableRecordsGrid2.Children.Add(recRow, 0, j);
                deletableRecordsGrid2.Children.Add(c2, 1, j);
                j++;
            }

            // From here on, j is reused as a count of day sections, both for row styling and for
            // the section cap.
            j = 0;
            // Groups on RawDateTime, the local date, the same day as the row times shown.
            var years = readonly_data.GroupBy(x => x.RawDateTime);
            // Each group holds one day's records; LINQ GroupBy yields the groups in the order
            // their first record appears in readonly_data.
            foreach (var year in years)
            {
                StackLayout LeftStackLayout1 = new StackLayout { Padding = new Thickness(0, 22, 0, 10) };
                // DayOfWeek cast to int indexes DayNames, where 0 is Sunday; the culture's short
                // date follows it.
                LeftStackLayout1.Children.Add(new Label()
                {
                    Text = CultureInfo.CurrentCulture.DateTimeFormat.DayNames[(int)year.Key.DayOfWeek] + " " + year.Key.Date.ToString("d"),
                    Style = (Style)Application.Current.Resources["labelTitleInputStyle"]
                });
                var stk0 = LeftStackLayout1;
                readOnlyRecordsMasterStackLayout2.Children.Add(stk0);

                // Each day gets two header panels that hold the same count and label and differ
                // only in the arrow image; one is visible at a time, starting with the collapsed
                // one.
                var ReadColapsedChapter = new StackLayout { IsVisible = true, Padding = new Thickness(0, 0, 0, 0), BackgroundColor = Color.FromHex("#EBEBEB") };
                var c0 = new StackLayout { Padding = new Thickness(20, 11, 20, 11) };
                var g0m = new Grid { ColumnSpacing = 10 };
                g0m.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                g0m.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                g0m.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                g0m.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var g0m1 = new StackLayout { VerticalOptions = LayoutOptions.Center };
                // Shows the number of records for this day.
                g0m1.Children.Add(new Label { Text = year.Count().ToString(), Style = (Style)Application.Current.Resources["labelAmountRecordStyle"] });
                var stk1 = g0m1;

                var g0m2 = new StackLayout { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, Spacing = 3 };
                g0m2.Children.Add(new Label { Text = "Records", Style = (Style)Application.Current.Resources["labelParagraphStyle"] });
                var stk2 = g0m2;

                var g0m3 = new StackLayout { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
                g0m3.Children.Add(new Image { Source = "img_arrow_down_chapter.png", HeightRequest = 8, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center });
                var stk3 = g0m3;

                g0m.Children.Add(stk1, 0, 0);
                g0m.Children.Add(stk2, 1, 0);
                g0m.Children.Add(stk3, 2, 0);

                c0.Children.Add(g0m);

                ReadColapsedChapter.Children.Add(c0);

                readOnlyRecordsMasterStackLayout2.Children.Add(ReadColapsedChapter);

                // Hidden until the collapsed header is tapped.
                var ReadExpandedChapter = new StackLayout { IsVisible = false, Padding = new Thickness(0, 0, 0, 0), BackgroundColor = Color.FromHex("#EBEBEB") };
                var c1 = new StackLayout { Padding = new Thickness(20, 11, 20, 11) };
                var g0m4 = new Grid { ColumnSpacing = 10 };
                g0m4.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                g0m4.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                g0m4.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                g0m4.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });


                var g4m1 = new StackLayout { VerticalOptions = LayoutOptions.Center };
                g4m1.Children.Add(new Label { Text = year.Count().ToString(), Style = (Style)Application.Current.Resources["labelAmountRecordStyle"] });
                var stk4 = g4m1;

                var g4m2 = new StackLayout { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, Spacing = 3 };
                g4m2.Children.Add(new Label { Text = "Records", Style = (Style)Application.Current.Resources["labelParagraphStyle"] });
                var stk5 = g4m2;

                var g4m3 = new StackLayout { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
                g4m3.Children.Add(new Image { Source = "img_arrow_up_chapter.png", HeightRequest = 8, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center });
                var stk6 = g4m3;

                g0m4.Children.Add(stk4, 0, 0);
                g0m4.Children.Add(stk5, 1, 0);
                g0m4.Children.Add(stk6, 2, 0);

                c1.Children.Add(g0m4);

                ReadExpandedChapter.Children.Add(c1);

                readOnlyRecordsMasterStackLayout2.Children.Add(ReadExpandedChapter);


                // Holds this day's rows, starts hidden and is shown together with
                // ReadExpandedChapter.
                var LeftStackLayout2 = new StackLayout { Padding = new Thickness(0, 6, 0, 22), IsVisible = false };
                Grid curGrid = new Grid { ColumnSpacing = 1, RowSpacing = 2 };
                curGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                curGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                int i = 0;

                foreach (ListItem objItem in year)
                {
                    // j still counts day sections, so every row of one day shares a style and the
                    // style alternates from day to day.
                    StackLayout recRow = new StackLayout { Padding = new Thickness(20, 11, 20, 11), Orientation = StackOrientation.Vertical, Style = j % 2 == 1 ? (Style)Application.Current.Resources["scaleColor2Style"] : (Style)Application.Current.Resources["scaleColor1Style"] };
                    StackLayout c2 = new StackLayout { Orientation = StackOrientation.Horizontal };
                    c2.Children.Add(new Label { Text = objItem.DateTime, VerticalOptions = LayoutOptions.Center, Style = (Style)Application.Current.Resources["labelParagraphStyle"] });
                    c2.Children.Add(new Label { Text = objItem.Category, VerticalOptions = LayoutOptions.Center, Style = (Style)Application.Current.Resources["labelTitleInputStyle"] });
                    recRow.Children.Add(c2);
                    recRow.Children.Add(new Label { Text = objItem.Details, VerticalOptions = LayoutOptions.Center, Style = (Style)Application.Current.Resources["labelSecondaryParagraphStyle"] });

                    TapGestureRecognizer delRogerThat1 = new TapGestureRecognizer();
                    // These closures capture this day's three panels, so a tap toggles only its
                    // own day.
                    delRogerThat1.Tapped += (s, e) => {
                        ReadColapsedChapter.IsVisible = false;
                        ReadExpandedChapter.IsVisible = true;
                        LeftStackLayout2.IsVisible = true;
                    };
                    // Recognizers are added inside the row loop, so a day with three rows gets
                    // three identical handlers on each header; they all set the same values, so
                    // one tap still toggles once.
                    ReadColapsedChapter.GestureRecognizers.Add(delRogerThat1);

                    TapGestureRecognizer delRogerThat2 = new TapGestureRecognizer();
                    delRogerThat2.Tapped += (s, e) => {
                        ReadColapsedChapter.IsVisible = true;
                        ReadExpandedChapter.IsVisible = false;
                        LeftStackLayout2.IsVisible = false;
                    };
                    ReadExpandedChapter.GestureRecognizers.Add(delRogerThat2);

                    // i gives each row of the day its own grid row, starting at 0.
                    curGrid.Children.Add(recRow, 0, i++);
                }

                LeftStackLayout2.Children.Add(curGrid);
                var stk = LeftStackLayout2;
                readOnlyRecordsMasterStackLayout2.Children.Add(stk);

                // Stops adding day sections once their count reaches iRecCount, e.g. after 40
                // sections on the first load.
                if (++j == this.iRecCount) { break; }
            }
            // Only this final step touches the live page, and it is marshalled to the main thread
            // because this method may run on FillData's background task.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Clearing first drops the previous build's views before the new ones are moved
                // in.
                deletableRecordsGrid.Children.Clear();
                readOnlyRecordsMasterStackLayout.Children.Clear();

                // ToList takes a snapshot, so the loop does not enumerate the source Children
                // directly while each view is added to the live grid; the row and column set by
                // Children.Add(view, col, row) travel with each view.
                foreach (var item in deletableRecordsGrid2.Children.ToList())
                {
                    deletableRecordsGrid.Children.Add(item);
                }
                foreach (var item in readOnlyRecordsMasterStackLayout2.Children.ToList())
                {
                    readOnlyRecordsMasterStackLayout.Children.Add(item);
                }
            });
        }
    }
}
