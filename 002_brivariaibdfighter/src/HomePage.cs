/*
 * Runs the home screen, where the user records events in twelve categories: toilet, stress,
 * symptom, food, drink, drugs, cigarette, sleep, sport, weight, mood and relax. On each appearance
 * OnAppearing resets the arrow and row markers and shows a stored toaster message if settings or
 * its critical flag allow. It then marks the category of the last recorded event, starts a
 * grey-out animation for the category held in App.apc.GoingFrom, and acts on a saved version-check
 * command. The category tap handlers read a per-category default event type from App.context and
 * push either an event type picker or a date and time picker. An idea box posts free text through
 * App.apc and swaps itself for a thanks view.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using brivaria.ibdfighter.Helper;
using brivaria.ibdfighter.TxtResources;
using Xamarin.Forms;

namespace brivaria.ibdfighter
{
	public partial class HomePage : ContentPage
	{
		/// <summary>
		/// Category copied from App.apc.GoingFrom on each appearance; Category.nothing means the
		/// grey-out animation is skipped.
		/// </summary>
		private Category selectedCategory;
		/// <summary>
		/// Toaster built from the stored user toaster JSON. It stays null when none is stored, when
		/// parsing fails, or when the display rule rejects it.
		/// </summary>
		private Toaster ActiveToaster;

		public HomePage()
		{
			InitializeComponent();
		}

		protected override async void OnAppearing()
		{
			try
			{
				base.OnAppearing();
				// Sync runs before GoingFrom is read, so the value used below is the one present
				// after syncing.
				App.apc.Sync();
				selectedCategory = App.apc.GoingFrom;
				// GoingFrom is consumed here by resetting it to nothing, so the animation plays
				// once per return; a later appearance without a new value skips it.
				App.apc.GoingFrom = Category.nothing;
				// Every marker is hidden and every gap shown on each appearance, so a marker from
				// an earlier last event never survives. The switch below then turns on at most one
				// arrow and one row.
				ToiletArrowUp.IsVisible = false;
				StressArrowUp.IsVisible = false;
				SymptomArrowUp.IsVisible = false;
				FoodArrowUp.IsVisible = false;
				DrinkArrowUp.IsVisible = false;
				MedicamentsArrowUp.IsVisible = false;
				CigaretteArrowUp.IsVisible = false;
				SleepArrowUp.IsVisible = false;
				SportArrowUp.IsVisible = false;
				WeightArrowUp.IsVisible = false;
				MoodArrowUp.IsVisible = false;
				RelaxArrowUp.IsVisible = false;
				LastAddedRow1.IsVisible = false;
				LastAddedRow2.IsVisible = false;
				LastAddedRow3.IsVisible = false;
				LastAddedRow4.IsVisible = false;
				Gap1.IsVisible = true;
				Gap2.IsVisible = true;
				Gap3.IsVisible = true;
				Gap4.IsVisible = true;
				user_toaster userToaster = AppCore.Database.GetUserToaster();
				ActiveToaster = null;
				if (userToaster != null)
				{
					try
					{
						// A parse exception is swallowed and leaves ActiveToaster null, which
						// takes the hidden-toaster branch below.
						ActiveToaster = JsonConvert.DeserializeObject<Toaster>(userToaster.body);
					}
					catch (Exception)
					{
					}
				}
				// A toaster shows when toasters are enabled in settings, or when it is critical
				// whatever the setting. For example, ShowToasters false with Critical true still
				// shows it. A Type outside the three cases leaves ToasterIcon with its previous
				// source.
				if ((ActiveToaster != null && App.settings.ShowToasters) || (ActiveToaster != null && ActiveToaster.Critical))
				{
					StackLayoutToaster.IsVisible = true;
					ToasterLabel.Text = ActiveToaster.Title;
					ToasterText.Text = ActiveToaster.Text;
					switch (ActiveToaster.Type)
					{
					case ToasterType.observation:
						ToasterIcon.Source = "ic_toaster_observations_white.png";
						break;
					case ToasterType.statistics:
						ToasterIcon.Source = "ic_toaster_statistics_white.png";
						break;
					case ToasterType.general:
						ToasterIcon.Source = "ic_toaster_bulb_white.png";
						break;
					}
				}
				else
				{
					StackLayoutToaster.IsVisible = false;
					// Cleared so that a toaster that is not displayed is not kept in the field.
					ActiveToaster = null;
				}
				// The last-entry markers appear only when this setting is on; otherwise all
				// markers stay hidden from the reset above.
				if (App.settings.LastEntryNotif)
				{
					Category lastEventCategory = App.context.LastEventCategory;
					// LastEventTimestamp holds Unix seconds.
					DateTimeOffset dateTimeOffset = InterfaceHelper.FromUnixTimeSeconds(App.context.LastEventTimestamp);
					if (lastEventCategory != Category.nothing)
					{
						// Hour and minute use the zero-padded HH and mm formats, so hour 9 minute
						// 5 gives 09:05. The weekday name follows the current culture, and day and
						// month are not padded. The same text goes to all four rows because only
						// one row is made visible.
						string lastRecordTime = dateTimeOffset.ToString("HH") + ":" + dateTimeOffset.ToString("mm") + "  " + dateTimeOffset.ToString("dddd") + "  " + dateTimeOffset.Day.ToString() + "." + dateTimeOffset.Month + "." + dateTimeOffset.Year;
						LastRecordTimeRow4.Text = lastRecordTime;
						LastRecordTimeRow3.Text = lastRecordTime;
						LastRecordTimeRow2.Text = lastRecordTime;
						LastRecordTimeRow1.Text = lastRecordTime;
					}
					// Categories map to rows in groups of three: row 1 toilet, stress, symptom;
					// row 2 food, drink, drugs; row 3 cigarette, sleep, sport; row 4 weight, mood,
					// relax. Showing a row's last-added line hides that row's gap.
					// Category.nothing matches no case, so nothing is marked.
					switch (lastEventCategory)
					{
					case Category.toilet:
						ToiletArrowUp.IsVisible = true;
						LastAddedRow1.IsVisible = true;
						Gap1.IsVisible = false;
						break;
					case Category.stress:
						StressArrowUp.IsVisible = true;
						LastAddedRow1.IsVisible = true;
						Gap1.IsVisible = false;
						break;
					case Category.symptom:
						SymptomArrowUp.IsVisible = true;
						LastAddedRow1.IsVisible = true;
						Gap1.IsVisible = false;
						break;
					case Category.food:
						FoodArrowUp.IsVisible = true;
						LastAddedRow2.IsVisible = true;
						Gap2.IsVisible = false;
						break;
					case Category.drink:
						DrinkArrowUp.IsVisible = true;
						LastAddedRow2.IsVisible = true;
						Gap2.IsVisible = false;
						break;
					case Category.drugs:
						MedicamentsArrowUp.IsVisible = true;
						LastAddedRow2.IsVisible = true;
						Gap2.IsVisible = false;
						break;
					case Category.cigarette:
						CigaretteArrowUp.IsVisible = true;
						LastAddedRow3.IsVisible = true;
						Gap3.IsVisible = false;
						break;
					case Category.sleep:
						SleepArrowUp.IsVisible = true;
						LastAddedRow3.IsVisible = true;
						Gap3.IsVisible = false;
						break;
					case Category.sport:
						SportArrowUp.IsVisible = true;
						LastAddedRow3.IsVisible = true;
						Gap3.IsVisible = false;
						break;
					case Category.weight:
						WeightArrowUp.IsVisible = true;
						LastAddedRow4.IsVisible = true;
						Gap4.IsVisible = false;
						break;
					case Category.mood:
						MoodArrowUp.IsVisible = true;
						LastAddedRow4.IsVisible = true;
						Gap4.IsVisible = false;
						break;
					case Category.relax:
						RelaxArrowUp.IsVisible = true;
						LastAddedRow4.IsVisible = true;
						Gap4.IsVisible = false;
						break;
					}
				}
				if (selectedCategory != Category.nothing)
				{
					// GreyOutEffect is started without await, so OnAppearing goes on to the
					// version check while the animation runs.
					GreyOutEffect(selectedCategory);
				}
				// The command is read, then reset to "0" and saved before any dialog opens, so
				// each prompt is shown only once even if the user leaves the page.
				string versionCheckCommand = App.context.VersionCheckCommand;
				App.context.VersionCheckCommand = "0";
				App.context.Save();
				// Command "1" is a recommended update: the store page opens only if the user picks
				// the yes button. On platforms other than Android and iOS nothing is opened.
				if (versionCheckCommand == "1" && await DisplayAlert(TxtResource.txt_update_recommended_title, TxtResource.txt_update_recommended_text, TxtResource.txt_update_recommended_yes_button, TxtResource.txt_update_recommended_no_button))
				{
					switch (Device.RuntimePlatform)
					{
					case "Android":
						Device.OpenUri(new Uri(Constants.GOOGLE_PLAY_URL));
						break;
					case "iOS":
						Device.OpenUri(new Uri(Constants.APPSTORE_URL));
						break;
					}
				}
				// Command "2" is a required update: the alert has a single button, and the store
				// page opens after it is dismissed.
				if (versionCheckCommand == "2")
				{
					await DisplayAlert(TxtResource.txt_update_required_title, TxtResource.txt_update_required_text, TxtResource.txt_update_recommended_update_button);
					switch (Device.RuntimePlatform)
					{
					case "Android":
						Device.OpenUri(new Uri(Constants.GOOGLE_PLAY_URL));
						break;
					case "iOS":
						Device.OpenUri(new Uri(Constants.APPSTORE_URL));
						break;
					}
				}
				App.apc.GA_TrackScreen(ToString());
			}
			catch (Exception ex)
			{
				// Any exception anywhere in the sequence is posted through App.apc and swallowed;
				// steps after the failing one are skipped for this appearance.
				App.apc.PostException("HomePage::OnAppearing:Exception " + ex.ToString());
			}
		}

		/// <summary>
		/// Each category has a colour image and a grey image, and the mode picks which one is
		/// visible. Grey and Color only swap visibility and reset both opacities to 1. FadeOut
		/// shows the grey image and fades it to 0.5 over 300 ms; FadeIn shows the colour image
		/// starting at 0.5 and fades it to 1. FadeTo is not awaited, so the call returns at once.
		/// </summary>
		private void ProcessIcon(Image image, Image image_grey, HomePageIconMode mode)
		{
			if (mode == HomePageIconMode.Grey)
			{
				image_grey.IsVisible = true;
				image.IsVisible = false;
				image_grey.Opacity = 1.0;
				image.Opacity = 1.0;
			}
			if (mode == HomePageIconMode.Color)
			{
				image_grey.IsVisible = false;
				image.IsVisible = true;
				image_grey.Opacity = 1.0;
				image.Opacity = 1.0;
			}
			if (mode == HomePageIconMode.FadeOut)
			{
				image_grey.IsVisible = true;
				image.IsVisible = false;
				image_grey.Opacity = 1.0;
				image.Opacity = 1.0;
				image_grey.FadeTo(0.5, 300u);
			}
			if (mode == HomePageIconMode.FadeIn)
			{
				image_grey.IsVisible = false;
				image.IsVisible = true;
				image_grey.Opacity = 1.0;
				image.Opacity = 0.5;
				image.FadeTo(1.0, 300u);
			}
		}

		/// <summary>
		/// Runs a three-phase animation that highlights notTransform. Every other icon turns grey
		/// at once while the chosen one stays in colour. After 1500 ms the grey icons fade to half
		/// opacity over 300 ms. After another 300 ms they switch back to colour at half opacity and
		/// fade up to full. The whole run takes about 2.1 seconds and always returns true.
		/// </summary>
		private async Task<bool> GreyOutEffect(Category notTransform)
		{
			ProcessIcon(IconToilet, IconToiletGrey, (notTransform != Category.toilet) ? HomePageIconMode.Grey : HomePageIconMode.Color);
			ProcessIcon(IconStress, IconStressGrey, (notTransform != Category.stress) ? HomePageIconMode.Grey : HomePageIconMode.Color);
			ProcessIcon(IconSymptom, IconSymptomGrey, (notTransform != Category.symptom) ? HomePageIconMode.Grey : HomePageIconMode.Color);
			ProcessIcon(IconFood, IconFoodGrey, (notTransform != Category.food) ? HomePageIconMode.Grey : HomePageIconMode.Color);
			ProcessIcon(IconDrink, IconDrinkGrey, (notTransform != Category.drink) ? HomePageIconMode.Grey : HomePageIconMode.Color);
			ProcessIcon(IconMedicaments, IconMedicamentsGrey, (notTransform != Category.drugs) ? HomePageIconMode.Grey : HomePageIconMode.Color);
			ProcessIcon(IconCigarette, IconCigaretteGrey, (notTransform != Category.cigarette) ? HomePageIconMode.Grey : HomePageIconMode.Color);
			ProcessIcon(IconSleep, IconSleepGrey, (notTransform != Category.sleep) ? HomePageIconMode.Grey : HomePageIconMode.Color);
			ProcessIcon(IconSport, IconSportGrey, (notTransform != Category.sport) ? HomePageIconMode.Grey : HomePageIconMode.Color);
			ProcessIcon(IconWeight, IconWeightGrey, (notTransform != Category.weight) ? HomePageIconMode.Grey : HomePageIconMode.Color);
			ProcessIcon(IconMood, IconMoodGrey, (notTransform != Category.mood) ? HomePageIconMode.Grey : HomePageIconMode.Color);
			ProcessIcon(IconRelax, IconRelaxGrey, (notTransform != Category.relax) ? HomePageIconMode.Grey : HomePageIconMode.Color);
			// This pause is how long the non-chosen icons stay fully grey before fading.
			await Task.Delay(1500);
			if (notTransform != Category.toilet)
			{
				ProcessIcon(IconToilet, IconToiletGrey, HomePageIconMode.FadeOut);
			}
			if (notTransform != Category.stress)
			{
				ProcessIcon(IconStress, IconStressGrey, HomePageIconMode.FadeOut);
			}
			if (notTransform != Category.symptom)
			{
				ProcessIcon(IconSymptom, IconSymptomGrey, HomePageIconMode.FadeOut);
			}
			if (notTransform != Category.food)
			{
				ProcessIcon(IconFood, IconFoodGrey, HomePageIconMode.FadeOut);
			}
			if (notTransform != Category.drink)
			{
				ProcessIcon(IconDrink, IconDrinkGrey, HomePageIconMode.FadeOut);
			}
			if (notTransform != Category.drugs)
			{
				ProcessIcon(IconMedicaments, IconMedicamentsGrey, HomePageIconMode.FadeOut);
			}
			if (notTransform != Category.cigarette)
			{
				ProcessIcon(IconCigarette, IconCigaretteGrey, HomePageIconMode.FadeOut);
			}
			if (notTransform != Category.sleep)
			{
				ProcessIcon(IconSleep, IconSleepGrey, HomePageIconMode.FadeOut);
			}
			if (notTransform != Category.sport)
			{
				ProcessIcon(IconSport, IconSportGrey, HomePageIconMode.FadeOut);
			}
			if (notTransform != Category.weight)
			{
				ProcessIcon(IconWeight, IconWeightGrey, HomePageIconMode.FadeOut);
			}
			if (notTransform != Category.mood)
			{
				ProcessIcon(IconMood, IconMoodGrey, HomePageIconMode.FadeOut);
			}
			if (notTransform != Category.relax)
			{
				ProcessIcon(IconRelax, IconRelaxGrey, HomePageIconMode.FadeOut);
			}
			// The 300 ms delay matches the FadeOut duration, so the colour images take over when
			// the grey ones reach half opacity.
			await Task.Delay(300);
			if (notTransform != Category.toilet)
			{
				ProcessIcon(IconToilet, IconToiletGrey, HomePageIconMode.FadeIn);
			}
			if (notTransform != Category.stress)
			{
				ProcessIcon(IconStress, IconStressGrey, HomePageIconMode.FadeIn);
			}
			if (notTransform != Category.symptom)
			{
				ProcessIcon(IconSymptom, IconSymptomGrey, HomePageIconMode.FadeIn);
			}
			if (notTransform != Category.food)
			{
				ProcessIcon(IconFood, IconFoodGrey, HomePageIconMode.FadeIn);
			}
			if (notTransform != Category.drink)
			{
				ProcessIcon(IconDrink, IconDrinkGrey, HomePageIconMode.FadeIn);
			}
			if (notTransform != Category.drugs)
			{
				ProcessIcon(IconMedicaments, IconMedicamentsGrey, HomePageIconMode.FadeIn);
			}
			if (notTransform != Category.cigarette)
			{
				ProcessIcon(IconCigarette, IconCigaretteGrey, HomePageIconMode.FadeIn);
			}
			if (notTransform != Category.sleep)
			{
				ProcessIcon(IconSleep, IconSleepGrey, HomePageIconMode.FadeIn);
			}
			if (notTransform != Category.sport)
			{
				ProcessIcon(IconSport, IconSportGrey, HomePageIconMode.FadeIn);
			}
			if (notTransform != Category.weight)
			{
				ProcessIcon(IconWeight, IconWeightGrey, HomePageIconMode.FadeIn);
			}
			if (notTransform != Category.mood)
			{
				ProcessIcon(IconMood, IconMoodGrey, HomePageIconMode.FadeIn);
			}
			if (notTransform != Category.relax)
			{
				ProcessIcon(IconRelax, IconRelaxGrey, HomePageIconMode.FadeIn);
			}
			return true;
		}

		/// <summary>
		/// Maps a category to its localized record label; Category.nothing and any value not listed
		/// give an empty string.
		/// </summary>
		private string GetCategoryLabel(Category eCat)
		{
			switch (eCat)
			{
			case Category.toilet:
				return TxtResource.txt_record_toilet;
			case Category.stress:
				return TxtResource.txt_record_stress;
			case Category.symptom:
				return TxtResource.txt_record_symptom;
			case Category.food:
				return TxtResource.txt_record_food;
			case Category.drink:
				return TxtResource.txt_record_drink;
			case Category.drugs:
				return TxtResource.txt_record_medicaments;
			case Category.cigarette:
				return TxtResource.txt_record_cigarette;
			case Category.sleep:
				return TxtResource.txt_record_sleep;
			case Category.weight:
				return TxtResource.txt_record_weight;
			case Category.sport:
				return TxtResource.txt_record_sport;
			case Category.mood:
				return TxtResource.txt_record_mood;
			case Category.relax:
				return TxtResource.txt_record_relax;
			default:
				return "";
			}
		}

		private async void SendIdea_Clicked(object sender, EventArgs e)
		{
			try
			{
				// A null or empty entry does nothing. The text is posted before the entry is
				// cleared.
				if (IdeaEntry.Text != null && IdeaEntry.Text.Length > 0)
				{
					App.apc.PostComment("HomePage", IdeaEntry.Text);
					IdeaEntry.Text = "";
					// The idea box is faded out before it is hidden. The thanks view is made
					// transparent before it is made visible, so it fades in rather than appearing
					// at full opacity.
					await Idea.FadeTo(0.0, 500u);
					Idea.IsVisible = false;
					IdeaThanks.Opacity = 0.0;
					IdeaThanks.IsVisible = true;
					await IdeaThanks.FadeTo(1.0, 500u);
				}
			}
			catch (Exception ex)
			{
				App.apc.PostException("HomePage::SendIdea_Clicked:Exception " + ex.ToString());
			}
		}

		private void OnIdeaTextChanged(object sender, EventArgs e)
		{
			// The send button is enabled only while the entry holds at least one character.
			SendIdea.IsEnabled = IdeaEntry.Text.Length > 0;
		}

		/// <summary>
		/// All category buttons follow the same rule: when the stored default event type is
		/// nothing, the user picks the event type first; otherwise the date and time picker opens
		/// directly with the stored type.
		/// </summary>
		private async void Relax_Clicked(object sender, EventArgs e)
		{
			if (App.context.RelaxDefaultEventType == EventType.nothing)
			{
				// The picker is pushed through App.apc.PushAsync onto this page's navigation
				// stack, with bModalMode passed as false.
				await App.apc.PushAsync(base.Navigation, new EventTypeSelector(Category.relax, bModalMode: false));
			}
			else
			{
				// A stored default skips the type choice, and the date and time picker receives
				// both the category and that type.
				await App.apc.PushAsync(base.Navigation, new DateTimeSelector(Category.relax, App.context.RelaxDefaultEventType));
			}
		}

		private async void Mood_Clicked(object sender, EventArgs e)
		{
			if (App.context.MoodDefaultEventType == EventType.nothing)
			{
				await App.apc.PushAsync(base.Navigation, new EventTypeSelector(Category.mood, bModalMode: false));
			}
			else
			{
				await App.apc.PushAsync(base.Navigation, new DateTimeSelector(Category.mood, App.context.MoodDefaultEventType));
			}
		}

		private async void Sport_Clicked(object sender, EventArgs e)
		{
			if (App.context.SportDefaultEventType == EventType.nothing)
			{
				await App.apc.PushAsync(base.Navigation, new EventTypeSelector(Category.sport, bModalMode: false));
			}
			else
			{
				await App.apc.PushAsync(base.Navigation, new DateTimeSelector(Category.sport, App.context.SportDefaultEventType));
			}
		}

		private async void Weight_Clicked(object sender, EventArgs e)
		{
			if (App.context.WeightDefaultEventType == EventType.nothing)
			{
				await App.apc.PushAsync(base.Navigation, new EventTypeSelector(Category.weight, bModalMode: false));
			}
			else
			{
				await App.apc.PushAsync(base.Navigation, new DateTimeSelector(Category.weight, App.context.WeightDefaultEventType));
			}
		}

		private async void Sleep_Clicked(object sender, EventArgs e)
		{
			if (App.context.SleepDefaultEventType == EventType.nothing)
			{
				await App.apc.PushAsync(base.Navigation, new EventTypeSelector(Category.sleep, bModalMode: false));
			}
			else
			{
				await App.apc.PushAsync(base.Navigation, new DateTimeSelector(Category.sleep, App.context.SleepDefaultEventType));
			}
		}

		private async void Cigarette_Clicked(object sender, EventArgs e)
		{
			if (App.context.CigaretteDefaultEventType == EventType.nothing)
			{
				await App.apc.PushAsync(base.Navigation, new EventTypeSelector(Category.cigarette, bModalMode: false));
			}
			else
			{
				await App.apc.PushAsync(base.Navigation, new DateTimeSelector(Category.cigarette, App.context.CigaretteDefaultEventType));
			}
		}

		/// <summary>
		/// This button uses Category.drugs together with the MedicinessDefaultEventType setting.
		/// </summary>
		private async void Medicaments_Clicked(object sender, EventArgs e)
		{
			if (App.context.MedicinessDefaultEventType == EventType.nothing)
			{
				await App.apc.PushAsync(base.Navigation, new EventTypeSelector(Category.drugs, bModalMode: false));
			}
			else
			{
				await App.apc.PushAsync(base.Navigation, new DateTimeSelector(Category.drugs, App.context.MedicinessDefaultEventType));
			}
		}

		private async void Drink_Clicked(object sender, EventArgs e)
		{
			if (App.context.DrinkDefaultEventType == EventType.nothing)
			{
				await App.apc.PushAsync(base.Navigation, new EventTypeSelector(Category.drink, bModalMode: false));
			}
			else
			{
				await App.apc.PushAsync(base.Navigation, new DateTimeSelector(Category.drink, App.context.DrinkDefaultEventType));
			}
		}

		private async void Food_Clicked(object sender, EventArgs e)
		{
			if (App.context.FoodDefaultEventType == EventType.nothing)
			{
				await App.apc.PushAsync(base.Navigation, new EventTypeSelector(Category.food, bModalMode: false));
			}
			else
			{
				await App.apc.PushAsync(base.Navigation, new DateTimeSelector(Category.food, App.context.FoodDefaultEventType));
			}
		}

		private async void Symptom_Clicked(object sender, EventArgs e)
		{
			if (App.context.SymptomDefaultEventType == EventType.nothing)
			{
				await App.apc.PushAsync(base.Navigation, new EventTypeSelector(Category.symptom, bModalMode: false));
			}
			else
			{
				await App.apc.PushAsync(base.Navigation, new DateTimeSelector(Category.symptom, App.context.SymptomDefaultEventType));
			}
		}

		private async void Stress_Clicked(object sender, EventArgs e)
		{
			if (App.context.StressDefaultEventType == EventType.nothing)
			{
				await App.apc.PushAsync(base.Navigation, new EventTypeSelector(Category.stress, bModalMode: false));
			}
			else
			{
				await App.apc.PushAsync(base.Navigation, new DateTimeSelector(Category.stress, App.context.StressDefaultEventType));
			}
		}

		/// <summary>
		/// Same rule as the other handlers, using ToiletDefaultEventType and Category.toilet.
		/// </summary>
		private async void Toilet_Clicked(object sender, EventArgs e)
		{
			if (App.context.ToiletDefaultEventType == EventType.nothing)
			{
				await App.apc.PushAsync(base.Navigation, new EventTypeSelector(Category.toilet, bModalMode: false));
			}
			else
			{
				await App.apc.PushAsync(base.Navigation, new DateTimeSelector(Category.toilet, App.context.ToiletDefaultEventType));
			}
		}

		private void changeColorOfVisitedCategoryTile(StackLayout aActiveTile)
		{
		}
	}
}
