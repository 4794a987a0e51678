/*
 * Mirrors the app's saved settings into a history-count picker and two switches, then writes each
 * later change back through App.settings.Save(). Each handler sets one setting, saves, and then
 * sends an analytics event naming that setting. Failures are reported through
 * App.apc.PostException rather than thrown, so the page keeps working.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brivaria.ibdfighter
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainSettingsPage : ContentPage
	{

		/// <summary>
		/// Offset between picker index and stored history level: index 0 means level 4 and index 2
		/// means level 6.
		/// </summary>
		private const int LEVEL_BASE = 4;

		public MainSettingsPage ()
		{
			try
			{
				InitializeComponent ();
				HistoryCount.SelectedIndex = App.settings.HistoryLevel - LEVEL_BASE;
				LastEntryNotif.IsToggled = App.settings.LastEntryNotif;
				ShowToasters.IsToggled = App.settings.ShowToasters;

				// Handlers are attached only after the controls get their stored values, so
				// loading the page fires no save or analytics event.
				HistoryCount.SelectedIndexChanged += HistoryCount_SelectedIndexChanged;
				LastEntryNotif.Toggled += LastEntryNotif_Toggled;
				ShowToasters.Toggled += ShowToasters_Toggled;
                App.apc.GA_TrackScreen(this.ToString());
			}
			catch (Exception ex)
			{
				App.apc.PostException("MainSettingsPage::MainSettingsPage:Exception " + ex.ToString());
			}
		}

		private void InactivityNotif_Toggled(object sender, ToggledEventArgs e)
		{
			try
			{
				App.settings.InactivityNotif = e.Value;
				App.settings.Save();
			}
			catch (Exception ex)
			{
				App.apc.PostException("MainSettingsPage::InactivityNotif_Toggled:Exception " + ex.ToString());
			}
            // The tracking call sits outside the try, so the event is still sent when saving
            // fails; without platform info its label is "unknown".
            App.apc.GA_TrackEvent(App.storeService.UserGuid, "Settings", App.platformInfo != null ? App.platformInfo.GetModel() +
				" (ver: " + App.platformInfo.GetVersion() + ")" : "unknown", "InactivityNotif", 0);
		}

		private void ShowToasters_Toggled(object sender, ToggledEventArgs e)
		{
			try
			{
				App.settings.ShowToasters = e.Value;
				App.settings.Save();
			}
			catch (Exception ex)
			{
				App.apc.PostException("MainSettingsPage::AnalysisNotif_Toggled:Exception " + ex.ToString());
			}
            // Switch events always report 0 as their value; only the history picker sends a
            // number.
            App.apc.GA_TrackEvent(App.storeService.UserGuid, "Settings", App.platformInfo != null ? App.platformInfo.GetModel() +
				" (ver: " + App.platformInfo.GetVersion() + ")" : "unknown", "ShowToasters", 0);
		}

		private void LastEntryNotif_Toggled(object sender, ToggledEventArgs e)
		{
			try
			{
				App.settings.LastEntryNotif = e.Value;
				App.settings.Save();
			}
			catch (Exception ex)
			{
				App.apc.PostException("MainSettingsPage::LastEntryNotif_Toggled:Exception " + ex.ToString());
			}
            App.apc.GA_TrackEvent(App.storeService.UserGuid, "Settings", App.platformInfo != null ? App.platformInfo.GetModel() +
				" (ver: " + App.platformInfo.GetVersion() + ")" : "unknown", "ShowLastEntry", 0);
		}

		private void HistoryCount_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// Reverse of the constructor's mapping: index 1 is saved as level 5, and that
				// level is also the tracked event value below.
				App.settings.HistoryLevel = HistoryCount.SelectedIndex + LEVEL_BASE;
				App.settings.Save();
			}
			catch (Exception ex)
			{
				App.apc.PostException("MainSettingsPage::HistoryCount_SelectedIndexChanged:Exception " + ex.ToString());
			}
            App.apc.GA_TrackEvent(App.storeService.UserGuid, "Settings", App.platformInfo != null ? App.platformInfo.GetModel() +
				" (ver: " + App.platformInfo.GetVersion() + ")" : "unknown", "HistoryCount", App.settings.HistoryLevel);
		}
	}
}
