/*
 * Builds the About screen: it appends the app version to the title label, attaches a tap
 * recognizer to each of three labels, and reports the screen to analytics. Each tap handler first
 * does its action (showing the licence text, opening the privacy page in the browser, or pushing
 * the open-source page), then logs a tracking event.
 */
using System;
using System.IO;
using System.Reflection;
using Xamarin.Forms;
using brivaria.ibdfighter.TxtResources;

namespace brivaria.ibdfighter
{
	public partial class AboutPage : ContentPage
	{
		public AboutPage()
		{
			// The labels used below are created from the XAML here, so they must not be touched
			// before this call.
			InitializeComponent();

			this.applabel.Text = this.applabel.Text + " v. " + brivaria.ibdfighter.Constants.AppVersion;

			// set eula
			var termsGestureRecognizer = new TapGestureRecognizer();
			termsGestureRecognizer.Tapped += Terms_Clicked;
			this.Terms.GestureRecognizers.Add(termsGestureRecognizer);

			// set privacy
			var privacyGestureRecognizer = new TapGestureRecognizer();
			privacyGestureRecognizer.Tapped += Privacy_Clicked;
			this.Privacy.GestureRecognizers.Add(privacyGestureRecognizer);

			// set oss
			var ossGestureRecognizer = new TapGestureRecognizer();
			ossGestureRecognizer.Tapped += OpenSource_Clicked;
			this.OpenSource.GestureRecognizers.Add(ossGestureRecognizer);

			App.apc.GA_TrackScreen(this.ToString());
		}

		void Terms_Clicked(object sender, EventArgs args)
		{
			string _txtEULA = "";

			user_webcontent uw = AppCore.Database.GetLastUserWebcontent("eula");

			// A stored licence record from the database wins; the embedded text file is read only
			// when no record exists.
			if (uw != null)
			{
				AppCore.Database.DeleteUnusedData(uw.record_id, "eula");

				_txtEULA = uw.body;
			}
			else
			{
				// If the resource name does not match an embedded file, the stream is null and the
				// StreamReader constructor throws.
				using (Stream resource = typeof(AboutPage).GetTypeInfo().Assembly.GetManifestResourceStream("brivaria.ibdfighter.eula.txt"))
				using (var reader = new StreamReader(resource))
				{
					_txtEULA = reader.ReadToEnd();
				}
			}

			// The alert is not awaited, so the event is logged without waiting for the user to
			// close it.
			this.DisplayAlert(brivaria.ibdfighter.Constants.EULA_header, _txtEULA, "OK");

            // The device label falls back to "unknown" when platform info is missing.
            App.apc.GA_TrackEvent(App.storeService.UserGuid,
						  "MainLoginPage",
						  (App.platformInfo != null)? App.platformInfo.GetModel() + " (ver: " + App.platformInfo.GetVersion() + ")" : "unknown",
						  "EULA", 0);
		}

		void Privacy_Clicked(object sender, EventArgs args)
		{
			Device.OpenUri(
				new System.Uri("https://www.app-site.example/privacy-policy.html")
			);
            
            App.apc.GA_TrackEvent(App.storeService.UserGuid,
						  "MainLoginPage",
						  (App.platformInfo != null)? App.platformInfo.GetModel() + " (ver: " + App.platformInfo.GetVersion() + ")" : "unknown",
						  "PrivacyPolicy", 0);
		}

		async void OpenSource_Clicked(object sender, EventArgs args)
		{
			// Because of the await, the event is logged only after the page push completes.
			await App.apc.PushAsync(this.Navigation, new OpenSourcePage());

            App.apc.GA_TrackEvent(App.storeService.UserGuid,
						  "MainLoginPage",
						  (App.platformInfo != null)? App.platformInfo.GetModel() + " (ver: " + App.platformInfo.GetVersion() + ")" : "unknown",
						  "OpenSource", 0);
		}
	}
}
