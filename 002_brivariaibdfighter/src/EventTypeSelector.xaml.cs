using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using brivaria.ibdfighter.TxtResources;
using brivaria.ibdfighter.Helper;

namespace brivaria.ibdfighter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventTypeSelector : ContentPage
    {
        /// <summary>
        /// Category passed in by the caller. SetRecordTitle uses it to pick the header styling, and
        /// ButtonNext_Clicked uses it to pick which per-category default on App.context gets
        /// written.
        /// </summary>
        Helper.Category eCat;
        /// <summary>
        /// Starts as related, so pressing Next without tapping either option stores and forwards
        /// EventType.related.
        /// </summary>
        Helper.EventType eType = EventType.related;
        /// <summary>
        /// Set from the constructor argument. When true, Next pops the modal page instead of
        /// pushing DateTimeSelector, and leaving the page completes PageClosedTask.
        /// </summary>
        bool m_bModalMode;

        /// <summary>
        /// Returns the current selection, which only the two tap handlers change after
        /// construction.
        /// </summary>
        public Helper.EventType GetCurrentEventType
        {
            get { return eType; }
        }

        /// <summary>
        /// Lets a caller that opened this page modally await its closing. The underlying task
        /// completes with true in OnDisappearing.
        /// </summary>
        public Task PageClosedTask
        {
            get { return tcs.Task; }
        }

        /// <summary>
        /// Assigned only in the constructor's modal branch, so it has a value only when the page
        /// was built with bModalMode set to true.
        /// </summary>
        private TaskCompletionSource<bool> tcs { get; set; }

        public EventTypeSelector(Helper.Category cat, bool bModalMode = false)
            : base()
        {
            try
            {
                // Binding to the page itself lets XAML bindings resolve against this page's own
                // properties.
                BindingContext = this;

                if (bModalMode)
                {
                    // Created before InitializeComponent, so a caller holding the page can read
                    // PageClosedTask right after construction.
                    tcs = new TaskCompletionSource<bool>();
                }

                eCat = cat;
                m_bModalMode = bModalMode;

                // Must run before SetRecordTitle, the RememberSwitch assignment and the gesture
                // setup, because all of them use named elements that InitializeComponent creates.
                InitializeComponent();

                SetRecordTitle();
                // Remember is on by default. Unless the user turns it off, the chosen type becomes
                // the saved default for this category when Next is pressed.
                RememberSwitch.IsToggled = true;

                // Event handlers
                ButtonNext.Clicked += ButtonNext_Clicked;

                // One recognizer is shared by the label view and its check view, so tapping either
                // one selects related.
                var gestureRecognizerRelatedEvent = new TapGestureRecognizer();
                gestureRecognizerRelatedEvent.Tapped += RelatedEvent_Tapped;
                RelatedEvent.GestureRecognizers.Add(gestureRecognizerRelatedEvent);
                RelatedEventCheck.GestureRecognizers.Add(gestureRecognizerRelatedEvent);

                // As with the related option, the label and check view share one recognizer, so
                // either one selects unrelated.
                var gestureRecognizerUnrelatedEvent = new TapGestureRecognizer();
                gestureRecognizerUnrelatedEvent.Tapped += UnrelatedEvent_Tapped;
                UnrelatedEvent.GestureRecognizers.Add(gestureRecognizerUnrelatedEvent);
                UnrelatedEventCheck.GestureRecognizers.Add(gestureRecognizerUnrelatedEvent);

                // Google Analytics
                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (Exception ex)
            {
                // Any setup failure, such as a missing style key in SetRecordTitle, is reported
                // through PostException instead of being thrown, so the page can still open with
                // part of its setup missing.
                App.apc.PostException("EventTypeSelector::DateTimeSelector:Exception " + ex.ToString());
            }
        }

        /// <summary>
        /// Runs whenever the page leaves the screen, whether it was popped after Next or closed by
        /// back navigation. A modal caller awaiting PageClosedTask is therefore released however
        /// the page closes.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (m_bModalMode)
            {
                // The m_bModalMode guard matters because tcs is created only in modal mode.
                tcs.SetResult(true);
            }
        }

        /// <summary>
        /// This is async void because it is an event handler. Exceptions from the switch, the save
        /// and the awaited navigation are caught below and reported, not propagated.
        /// </summary>
        private async void ButtonNext_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Every case applies the same rule to its own category field: the chosen type if
                // Remember is on, otherwise EventType.nothing. For example, with category food,
                // unrelated tapped and the switch on, FoodDefaultEventType becomes unrelated; with
                // the switch off it becomes nothing. A category with no case here writes no field.
                switch (eCat)
                {
                    case Helper.Category.toilet:
                        {
                            if (RememberSwitch.IsToggled == true)
                            {
                                App.context.ToiletDefaultEventType = eType;
                            }
                            else
                            {
                                App.context.ToiletDefaultEventType = EventType.nothing;
                            }
                            break;
                        }
                    case Helper.Category.stress:
                        {
                            if (RememberSwitch.IsToggled == true)
                            {
                                App.context.StressDefaultEventType = eType;
                            }
                            else
                            {
                                App.context.StressDefaultEventType = EventType.nothing;
                            }
                            break;
                        }
                    case Helper.Category.symptom:
                        {
                            if (RememberSwitch.IsToggled == true)
                            {
                                App.context.SymptomDefaultEventType = eType;
                            }
                            else
                            {
                                App.context.SymptomDefaultEventType = EventType.nothing;
                            }
                            break;
                        }
                    // The drugs category writes the Mediciness-named default property.
                    case Helper.Category.drugs:
                        {
                            if (RememberSwitch.IsToggled == true)
                            {
                                App.context.MedicinessDefaultEventType = eType;
                            }
                            else
                            {
                                App.context.MedicinessDefaultEventType = EventType.nothing;
                            }
                            break;
                        }
                    case Helper.Category.food:
                        {
                            if (RememberSwitch.IsToggled == true)
                            {
                                App.context.FoodDefaultEventType = eType;
                            }
                            else
                            {
                                App.context.FoodDefaultEventType = EventType.nothing;
                            }
                            break;
                        }
                    case Helper.Category.drink:
                        {
                            if (RememberSwitch.IsToggled == true)
                            {
                                App.context.DrinkDefaultEventType = eType;
                            }
                            else
                            {
                                App.context.DrinkDefaultEventType = EventType.nothing;
                            }
                            break;
                        }
                    case Helper.Category.cigarette:
                        {
                            if (RememberSwitch.IsToggled == true)
                            {
                                App.context.CigaretteDefaultEventType = eType;
                            }
                            else
                            {
                                App.context.CigaretteDefaultEventType = EventType.nothing;
                            }
                            break;
                        }
                    case Helper.Category.sleep:
                        {
                            if (RememberSwitch.IsToggled == true)
                            {
                                App.context.SleepDefaultEventType = eType;
                            }
                            else
                            {
                                App.context.SleepDefaultEventType = EventType.nothing;
                            }
                            break;
                        }
                    case Helper.Category.weight:
                        {
                            if (RememberSwitch.IsToggled == true)
                            {
                                App.context.WeightDefaultEventType = eType;
                            }
                            else
                            {
                                App.context.WeightDefaultEventType = EventType.nothing;
                            }
                            break;
                        }
                    case Helper.Category.sport:
                        {
                            if (RememberSwitch.IsToggled == true)
                            {
                                App.context.SportDefaultEventType = eType;
                            }
                            else
                            {
                                App.context.SportDefaultEventType = EventType.nothing;
                            }
                            break;
                        }
                    case Helper.Category.mood:
                        {
                            if (RememberSwitch.IsToggled == true)
                            {
                                App.context.MoodDefaultEventType = eType;
                            }
                            else
                            {
                                App.context.MoodDefaultEventType = EventType.nothing;
                            }
                            break;
                        }
                    case Helper.Category.relax:
                        {
                            if (RememberSwitch.IsToggled == true)
                            {
                                App.context.RelaxDefaultEventType = eType;
                            }
                            else
                            {
                                App.context.RelaxDefaultEventType = EventType.nothing;
                            }
                            break;
                        }
                }

                // Runs after the switch whether or not a case matched, so the context is saved
                // before the page navigates away.
                App.context.Save();

                // In modal mode the page returns to its opener, and OnDisappearing then completes
                // the task.
                if (m_bModalMode == true)
                {
                    await Navigation.PopModalAsync();
                }
                else
                {
                    // In non-modal mode the flow moves on to DateTimeSelector with the category
                    // and the chosen type. The next step therefore receives eType even when
                    // Remember is off and the stored default was set to nothing.
                    await App.apc.PushAsync(Navigation, new DateTimeSelector(eCat, eType));
                }
            }
            catch (Exception ex)
            {
                // Navigation or save failures end up here. The page stays where it is, and any
                // default written before the failure remains set on App.context.
                App.apc.PostException("EventTypeSelector::ButtonNext_Clicked:Exception " + ex.ToString());
            }
        }

        /// <summary>
        /// Sets the header line style, icon and title from eCat. Styles are looked up by key in
        /// Application.Current.Resources and cast to Style, icons are loaded by file name, and
        /// titles come from TxtResource. A category with no case leaves these elements as the XAML
        /// defines them.
        /// </summary>
        private void SetRecordTitle()
        {
            switch (eCat)
            {
                case Helper.Category.toilet:
                    {
                        // A missing resource key makes the dictionary indexer throw. When this is
                        // called from the constructor, the constructor's catch reports that
                        // exception.
                        HeaderLine.Style = (Style)Application.Current.Resources["recordToiletHorizontalLineStyle"];
                        CategoryIcon.Source = ImageSource.FromFile("ic_toilet_small_color.png");
                        recordTitle.Text = TxtResource.txt_record_toilet;

                        break;
                    }
                case Helper.Category.stress:
                    {
                        HeaderLine.Style = (Style)Application.Current.Resources["recordStressHorizontalLineStyle"];
                        CategoryIcon.Source = ImageSource.FromFile("ic_stress_small_color.png");
                        recordTitle.Text = TxtResource.txt_record_stress;

                        break;
                    }
                case Helper.Category.symptom:
                    {
                        HeaderLine.Style = (Style)Application.Current.Resources["recordSymptomHorizontalLineStyle"];
                        CategoryIcon.Source = ImageSource.FromFile("ic_symptom_small_color.png");
                        recordTitle.Text = TxtResource.txt_record_symptom;

                        break;
                    }
                case Helper.Category.drugs:
                    {
                        // The drugs category uses the medicament-named style key, icon file and
                        // text resource.
                        HeaderLine.Style = (Style)Application.Current.Resources["recordMedicamentsHorizontalLineStyle"];
                        CategoryIcon.Source = ImageSource.FromFile("ic_medicament_small_color.png");
                        recordTitle.Text = TxtResource.txt_record_medicaments;

                        break;
                    }
                case Helper.Category.food:
                    {
                        HeaderLine.Style = (Style)Application.Current.Resources["recordFoodHorizontalLineStyle"];
                        CategoryIcon.Source = ImageSource.FromFile("ic_food_small_color.png");
                        recordTitle.Text = TxtResource.txt_record_food;

                        break;
                    }
                case Helper.Category.drink:
                    {
                        HeaderLine.Style = (Style)Application.Current.Resources["recordDrinkHorizontalLineStyle"];
                        CategoryIcon.Source = ImageSource.FromFile("ic_drink_small_color.png");
                        recordTitle.Text = TxtResource.txt_record_drink;

                        break;
                    }
                case Helper.Category.cigarette:
                    {
                        HeaderLine.Style = (Style)Application.Current.Resources["recordCigaretteHorizontalLineStyle"];
                        CategoryIcon.Source = ImageSource.FromFile("ic_cigarette_small_color.png");
                        recordTitle.Text = TxtResource.txt_record_cigarette;

                        break;
                    }
                case Helper.Category.sleep:
                    {
                        HeaderLine.Style = (Style)Application.Current.Resources["recordSleepHorizontalLineStyle"];
                        CategoryIcon.Source = ImageSource.FromFile("ic_sleep_small_color.png");
                        recordTitle.Text = TxtResource.txt_record_sleep;

                        break;
                    }
                case Helper.Category.sport:
                    {
                        HeaderLine.Style = (Style)Application.Current.Resources["recordSportHorizontalLineStyle"];
                        CategoryIcon.Source = ImageSource.FromFile("ic_sport_small_color.png");
                        recordTitle.Text = TxtResource.txt_record_sport;

                        break;
                    }
                case Helper.Category.weight:
                    {
                        HeaderLine.Style = (Style)Application.Current.Resources["recordWeightHorizontalLineStyle"];
                        CategoryIcon.Source = ImageSource.FromFile("ic_weight_small_color.png");
                        recordTitle.Text = TxtResource.txt_record_weight;

                        break;
                    }
                case Helper.Category.mood:
                    {
                        HeaderLine.Style = (Style)Application.Current.Resources["recordMoodHorizontalLineStyle"];
                        CategoryIcon.Source = ImageSource.FromFile("ic_mood_small_color.png");
                        recordTitle.Text = TxtResource.txt_record_mood;

                        break;
                    }
                case Helper.Category.relax:
                    {
                        HeaderLine.Style = (Style)Application.Current.Resources["recordRelaxHorizontalLineStyle"];
                        CategoryIcon.Source = ImageSource.FromFile("ic_relax_small_color.png");
                        recordTitle.Text = TxtResource.txt_record_relax;

                        break;
                    }
            }
        }

        /// <summary>
        /// The two tap handlers keep the check views mutually exclusive. The tapped check gets the
        /// first color, the other check gets the second, and eType is set to match, so the last tap
        /// wins.
        /// </summary>
        void RelatedEvent_Tapped(object sender, EventArgs e)
        {
            RelatedEventCheck.BackgroundColor = Color.FromHex("FA6A2F");
            UnrelatedEventCheck.BackgroundColor = Color.FromHex("E4E4E4");
            eType = EventType.related;
        }

        /// <summary>
        /// Mirrors RelatedEvent_Tapped with the roles swapped, leaving the unrelated check
        /// highlighted and eType set to unrelated.
        /// </summary>
        void UnrelatedEvent_Tapped(object sender, EventArgs e)
        {
            UnrelatedEventCheck.BackgroundColor = Color.FromHex("FA6A2F");
            RelatedEventCheck.BackgroundColor = Color.FromHex("E4E4E4");
            eType = EventType.unrelated;
        }
    }
}
