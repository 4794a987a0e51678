/*
 * Hosts the Xamarin.Forms app in an Android activity. It initialises Xamarin.Essentials, Forms and
 * the user dialogs before it loads the shared App.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using IBDFighter.Android;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace brivaria.ibdfighter.Android
{
	[Activity(Label = "IBD Fighter", Icon = "@drawable/icon", MainLauncher = false, Theme = "@style/ThemeApp", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize)]
	public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			// The toolbar and tab layouts are assigned before base.OnCreate, which builds the
			// activity's chrome from them.
			ToolbarResource = Resource.Layout.toolbar;
			TabLayoutResource = Resource.Layout.tabs;

			base.OnCreate(bundle);

			Platform.Init(this, bundle);
			global::Xamarin.Forms.Forms.Init(this, bundle);
			UserDialogs.Init(this);

            // The launch mode comes from the extra that SplashScreen forwards, and it falls back
            // to "0" when that extra is absent.
            LoadApplication(new App(Intent.GetStringExtra("launchmode") ?? "0"));
        }

    }
}
