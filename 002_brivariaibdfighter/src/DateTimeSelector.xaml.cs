/*
 * Lets the user choose when an event happened, then hands a new UserRecord to the record page for
 * the chosen category. The constructor keeps the category and event type, styles the header and
 * wires the tap, date and time handlers. Sport and sleep use a from/to range, and SetState keeps
 * the Next button disabled until the end is after the start. Other categories offer a "now" or
 * "later" choice, and the visibility of eventLaterMore records which one is active.
 * ButtonNext_Clicked turns the pickers into Unix-second timestamps, stores the event type and
 * pushes the matching page. Tapping linkChangeEventType lets the event type be replaced through a
 * modal EventTypeSelector.
 */
using System;

using Xamarin.Forms;
using Newtonsoft.Json;

using brivaria.ibdfighter.TxtResources;

namespace brivaria.ibdfighter
{
    public partial class DateTimeSelector : ContentPage
    {
        /// <summary>
        /// Fixed for the page's lifetime; it picks the header, the picker layout, how timestamps
        /// are built and which page Next opens.
        /// </summary>
        Helper.Category eCat;
        /// <summary>
        /// Starts as the constructor argument but TgrEventType_Tapped can replace it; only the
        /// value held when Next is clicked reaches the record.
        /// </summary>
        Helper.EventType eType;

        public DateTimeSelector(Helper.Category cat, Helper.EventType type)
        {
            // Any exception here is passed to PostException and not rethrown, so the page can
            // still show with only part of its setup done.
            try {
                // The fields are set before SetRecordTitle runs, because it switches on eCat.
                eCat = cat;
                eType = type;
                // InitializeComponent must run before any named control below is touched, or those
                // references are still unset.
                InitializeComponent();

                SetCurrentTimeAndDateToLabel();
                SetRecordTitle();

                if (type == Helper.EventType.related)
                    EventTypeLabel.Text = TxtResource.txt_event_type_related;
                else
                    EventTypeLabel.Text = TxtResource.txt_event_type_unrelated;

                TapGestureRecognizer editEventTypeGesture = new TapGestureRecognizer();
                editEventTypeGesture.Tapped += TgrEventType_Tapped;
                linkChangeEventType.GestureRecognizers.Add(editEventTypeGesture);

                // These are the "later" pickers, preset to the moment the page opens, with seconds
                // kept in the time.
                datepick.Date = DateTime.Now;
                timepick.Time = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);

                ButtonNext.Clicked += ButtonNext_Clicked;

                // One recognizer is shared by the option row and its check box, so tapping either
                // one selects "now"; the "later" pair below works the same way.
                TapGestureRecognizer tgrEventNow = new TapGestureRecognizer();
                tgrEventNow.Tapped += EventNow_Tapped;
                eventNow.GestureRecognizers.Add(tgrEventNow);
                eventNowCheck.GestureRecognizers.Add(tgrEventNow);

                TapGestureRecognizer tgrEventLater = new TapGestureRecognizer();
                tgrEventLater.Tapped += EventLater_Tapped;
                eventLater.GestureRecognizers.Add(tgrEventLater);
                eventLaterCheck.GestureRecognizers.Add(tgrEventLater);

                datepick1a.DateSelected += Datepick1a_DateSelected;
                datepick1b.DateSelected += Datepick1b_DateSelected;

                // The time pickers have no dedicated event handler here, so PropertyChanged is
                // filtered to the Time property and only time changes re-check the range.
                timepick1a.PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs e) => {
                    if(e.PropertyName == TimePicker.TimeProperty.PropertyName)
                    {
                        SetState();
                    }
                };
                timepick1b.PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs e) => {
                    if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
                    {
                        SetState();
                    }
                };

                // Sport and sleep hide the now/later choice and show the range pickers. Next stays
                // disabled until a picker change makes SetState see an end strictly after the
                // start.
                if (cat == Helper.Category.sport || cat == Helper.Category.sleep)
                {
                    eventNow.IsVisible = false;
                    eventLater.IsVisible = false;
                    fromTo.IsVisible = true;
                    ButtonNext.IsEnabled = false;
                }

                // Reports the screen through the app-wide App.apc helper, using the page's
                // ToString() as the screen name.
                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (Exception ex) { App.apc.PostException("DateTimeSelector::DateTimeSelector:Exception " + ex.ToString()); }
        }

        /// <summary>
        /// A new end date only needs the range check; the end time is handled by the timepick1b
        /// PropertyChanged handler.
        /// </summary>
        void Datepick1b_DateSelected(object sender, DateChangedEventArgs e)
        {
            SetState();
        }

        /// <summary>
        /// Opens the type picker modally and waits on its PageClosedTask before reading
        /// GetCurrentEventType. This way the label and eType are updated only after the user has
        /// closed that page.
        /// </summary>
        async void TgrEventType_Tapped(object sender, EventArgs e)
        {
            EventTypeSelector page = new EventTypeSelector(eCat, true);
            await App.apc.PushModalAsync(Navigation, page);
            await page.PageClosedTask;
            eType = page.GetCurrentEventType;

            if (eType == Helper.EventType.related)
                EventTypeLabel.Text = TxtResource.txt_event_type_related;
            else
                EventTypeLabel.Text = TxtResource.txt_event_type_unrelated;
        }

        /// <summary>
        /// Moves the end date to follow a new start date: the same day for sport and the next day
        /// for sleep. For example, a sleep start of 10.3 sets the end to 11.3, so an overnight
        /// range is valid by default. Other categories leave datepick1b alone.
        /// </summary>
        void Datepick1a_DateSelected(object sender, DateChangedEventArgs e)
        {
            DateTime changedDate = new DateTime();
            if (eCat == Helper.Category.sport)
            {
                changedDate = datepick1a.Date;
                datepick1b.Date = changedDate;
            }
            else if (eCat == Helper.Category.sleep)
            {
                changedDate = datepick1a.Date;
                datepick1b.Date = changedDate.AddDays(1);
            }
            // The range is re-checked after the end date has been moved, so the button state
            // reflects both new dates.
            SetState();
        }

        async void ButtonNext_Clicked(object sender, EventArgs e)
        {
            try {
                DateTimeOffset eventStart;
                // Only the sport and sleep branch assigns a real value to eventStop; other
                // categories never read it.
                DateTimeOffset eventStop = new DateTimeOffset();

                var userRecord = new UserRecord();

                // SET EVENT TIMSTAMP
                if (eCat != Helper.Category.sport && eCat != Helper.Category.sleep)
                {
                    // eventLaterMore is visible only after EventLater_Tapped has run. When it is
                    // hidden, the start is the moment Next is clicked, not the moment the page
                    // opened.
                    if (!eventLaterMore.IsVisible)
                    {
                        eventStart = new DateTimeOffset(DateTime.Now);
                    }
                    else
                    {
                        // The date of one picker and the time of the other are joined into a local
                        // DateTime. Its UTC offset comes from the local zone for that moment, so a
                        // date on the other side of a daylight-saving change gets that date's
                        // offset. For example, 14:30 at +02:00 becomes 12:30 UTC.
                        DateTime dtL = new DateTime(datepick.Date.Year, datepick.Date.Month, datepick.Date.Day, timepick.Time.Hours, timepick.Time.Minutes, timepick.Time.Seconds);
                        eventStart = new DateTimeOffset(dtL, TimeZoneInfo.Local.GetUtcOffset(dtL));
                    }
                }
                else
                {
                    // The range start and end are built the same way from the 1a and 1b pickers;
                    // SetState has already required the end to be later.
                    DateTime dtL = new DateTime(datepick1a.Date.Year, datepick1a.Date.Month, datepick1a.Date.Day, timepick1a.Time.Hours, timepick1a.Time.Minutes, timepick1a.Time.Seconds);
                    eventStart = new DateTimeOffset(dtL, TimeZoneInfo.Local.GetUtcOffset(dtL));
                    dtL = new DateTime(datepick1b.Date.Year, datepick1b.Date.Month, datepick1b.Date.Day, timepick1b.Time.Hours, timepick1b.Time.Minutes, timepick1b.Time.Seconds);
                    eventStop = new DateTimeOffset(dtL, TimeZoneInfo.Local.GetUtcOffset(dtL));
                }
                // The start is stored as Unix seconds cast to int. For sport and sleep this is the
                // range start, which is also kept in the category-specific fields below.
                userRecord.EventTimestamp = (int)Helper.InterfaceHelper.ToUnixTimeSeconds(eventStart);

                // SET EVENT TYPE
                userRecord.EventTypeDescriptor = (int)eType;

                // Each listed category gets its own page built around the same userRecord; only
                // sleep and sport add extra fields before the push.
                switch (eCat)
                {
                    case Helper.Category.toilet:    
                        await App.apc.PushAsync(Navigation, new ToiletPage1(userRecord));
                        break;
                    case Helper.Category.stress:
                        await App.apc.PushAsync(Navigation, new StressPage1(userRecord));
                        break;
                    case Helper.Category.symptom:
                        await App.apc.PushAsync(Navigation, new SymptomPage1(userRecord));
                        break;
                    case Helper.Category.food:
                        await App.apc.PushAsync(Navigation, new FoodPage(userRecord));
                        break;
                    case Helper.Category.drink:
                        await App.apc.PushAsync(Navigation, new DrinkPage(userRecord));
                        break;
                    case Helper.Category.drugs:
                        await App.apc.PushAsync(Navigation, new MedicamentsPage(userRecord));
                        break;
                    case Helper.Category.cigarette:
                        await App.apc.PushAsync(Navigation, new CigarettePage(userRecord));
                        break;
                    case Helper.Category.sleep:
                        // Sleep keeps both ends of the range in Unix seconds, in addition to
                        // EventTimestamp.
                        userRecord.SleepStartTimestamp = (int)Helper.InterfaceHelper.ToUnixTimeSeconds(eventStart);
                        userRecord.SleepStopTimestamp = (int)Helper.InterfaceHelper.ToUnixTimeSeconds(eventStop);
                        await App.apc.PushAsync(Navigation, new SleepPage(userRecord));
                        break;
                    case Helper.Category.weight:
                        await App.apc.PushAsync(Navigation, new WeightPage(userRecord));
                       break;
                    case Helper.Category.sport:
                        // Sport stores its range the same way as sleep, in its own start and stop
                        // fields.
                        userRecord.SportStartTimestamp = (int)Helper.InterfaceHelper.ToUnixTimeSeconds(eventStart);
                        userRecord.SportStopTimestamp = (int)Helper.InterfaceHelper.ToUnixTimeSeconds(eventStop);
                        await App.apc.PushAsync(Navigation, new SportPage(userRecord));
                        break;
                    case Helper.Category.mood:
                        await App.apc.PushAsync(Navigation, new MoodPage(userRecord));
                        break;
                    case Helper.Category.relax:
                        await App.apc.PushAsync(Navigation, new RelaxPage(userRecord));
                        break;
                }
            } catch (Exception ex) { App.apc.PostException("DateTimeSelector::ButtonNext_Clicked:Exception " + ex.ToString()); }
        }

        /// <summary>
        /// Rebuilds both range ends from their date and time pickers and enables Next only when the
        /// end is strictly later. For example, day 1 22:00 to day 2 06:00 enables it, while equal
        /// times or 10:00 to 09:00 on the same day disable it.
        /// </summary>
        void SetState()
        {
            var dt1 = new DateTime(datepick1a.Date.Year, datepick1a.Date.Month, datepick1a.Date.Day, timepick1a.Time.Hours, timepick1a.Time.Minutes, timepick1a.Time.Seconds);
            var dt2 = new DateTime(datepick1b.Date.Year, datepick1b.Date.Month, datepick1b.Date.Day, timepick1b.Time.Hours, timepick1b.Time.Minutes, timepick1b.Time.Seconds);
            ButtonNext.IsEnabled = (dt2 > dt1 );
        }


        /// <summary>
        /// Sets the per-category header line style from the application resources, along with the
        /// icon file and the localized title. A category with no case leaves whatever the XAML
        /// defines.
        /// </summary>
        void SetRecordTitle()
        {
            switch (eCat)
            {
                case Helper.Category.toilet:
                    // The resource is cast with "as", so an entry that is not a Style leaves
                    // HeaderLine.Style null.
                    HeaderLine.Style = Application.Current.Resources["recordToiletHorizontalLineStyle"] as Style;
                    CategoryIcon.Source = ImageSource.FromFile("ic_toilet_small_color.png");
                    recordTitle.Text = TxtResource.txt_record_toilet;
                    break;
                case Helper.Category.stress:
                    HeaderLine.Style = Application.Current.Resources["recordStressHorizontalLineStyle"] as Style;
                    CategoryIcon.Source = ImageSource.FromFile("ic_stress_small_color.png");
                    recordTitle.Text = TxtResource.txt_record_stress;
                    break;
                case Helper.Category.symptom:
                    HeaderLine.Style = Application.Current.Resources["recordSymptomHorizontalLineStyle"] as Style;
                    CategoryIcon.Source = ImageSource.FromFile("ic_symptom_small_color.png");
                    recordTitle.Text = TxtResource.txt_record_symptom;
                    break;
                case Helper.Category.drugs:
                    HeaderLine.Style = Application.Current.Resources["recordMedicamentsHorizontalLineStyle"] as Style;
                    CategoryIcon.Source = ImageSource.FromFile("ic_medicament_small_color.png");
                    recordTitle.Text = TxtResource.txt_record_medicaments;
                    break;
                case Helper.Category.food:
                    HeaderLine.Style = Application.Current.Resources["recordFoodHorizontalLineStyle"] as Style;
                    CategoryIcon.Source = ImageSource.FromFile("ic_food_small_color.png");
                    recordTitle.Text = TxtResource.txt_record_food;
                    break;
                case Helper.Category.drink:
                    HeaderLine.Style = Application.Current.Resources["recordDrinkHorizontalLineStyle"] as Style;
                    CategoryIcon.Source = ImageSource.FromFile("ic_drink_small_color.png");
                    recordTitle.Text = TxtResource.txt_record_drink;
                    break;
                case Helper.Category.cigarette:
                    HeaderLine.Style = Application.Current.Resources["recordCigaretteHorizontalLineStyle"] as Style;
                    CategoryIcon.Source = ImageSource.FromFile("ic_cigarette_small_color.png");
                    recordTitle.Text = TxtResource.txt_record_cigarette;
                    break;
                case Helper.Category.sleep:
                    HeaderLine.Style = Application.Current.Resources["recordSleepHorizontalLineStyle"] as Style;
                    CategoryIcon.Source = ImageSource.FromFile("ic_sleep_small_color.png");
                    recordTitle.Text = TxtResource.txt_record_sleep;
                    break;
                case Helper.Category.sport:
                    HeaderLine.Style = Application.Current.Resources["recordSportHorizontalLineStyle"] as Style;
                    CategoryIcon.Source = ImageSource.FromFile("ic_sport_small_color.png");
                    recordTitle.Text = TxtResource.txt_record_sport;
                    break;
                case Helper.Category.weight:
                    HeaderLine.Style = Application.Current.Resources["recordWeightHorizontalLineStyle"] as Style;
                    CategoryIcon.Source = ImageSource.FromFile("ic_weight_small_color.png");
                    recordTitle.Text = TxtResource.txt_record_weight;
                    break;
                case Helper.Category.mood:
                    HeaderLine.Style = Application.Current.Resources["recordMoodHorizontalLineStyle"] as Style;
                    CategoryIcon.Source = ImageSource.FromFile("ic_mood_small_color.png");
                    recordTitle.Text = TxtResource.txt_record_mood;
                    break;
                case Helper.Category.relax:
                    HeaderLine.Style = Application.Current.Resources["recordRelaxHorizontalLineStyle"] as Style;
                    CategoryIcon.Source = ImageSource.FromFile("ic_relax_small_color.png");
                    recordTitle.Text = TxtResource.txt_record_relax;
                    break;
            }
        }

        /// <summary>
        /// Shows the current time as 24-hour HH:mm, then the weekday name, then day.month.year with
        /// no zero padding on day or month. For example, the third of July shows as 3.7 before the
        /// year.
        /// </summary>
        void SetCurrentTimeAndDateToLabel()
        {
            labelNow.Text = DateTime.Now.ToString("HH") + ":" + DateTime.Now.ToString("mm") + "  " + DateTime.Now.ToString("dddd") + "  " + DateTime.Now.Day.ToString() + "." + DateTime.Now.Month.ToString() + "." + DateTime.Now.Year.ToString();
        }

        /// <summary>
        /// Selecting "now" highlights its check box, greys the other and hides the later pickers,
        /// which makes ButtonNext_Clicked use the click time. The label is refreshed so it shows
        /// the current time again.
        /// </summary>
        void EventNow_Tapped(object sender, EventArgs e)
        {
            eventNowCheck.BackgroundColor = Color.FromHex("FA6A2F");
            eventLaterCheck.BackgroundColor = Color.FromHex("E4E4E4");
            eventLaterMore.IsVisible = false;
            SetCurrentTimeAndDateToLabel();
        }

        /// <summary>
        /// Selecting "later" shows the pickers, and ButtonNext_Clicked then reads datepick and
        /// timepick; the "now" label is not updated.
        /// </summary>
        void EventLater_Tapped(object sender, EventArgs e)
        {
            eventLaterCheck.BackgroundColor = Color.FromHex("FA6A2F");
            eventNowCheck.BackgroundColor = Color.FromHex("E4E4E4");
            eventLaterMore.IsVisible = true;
        }
    }
}
