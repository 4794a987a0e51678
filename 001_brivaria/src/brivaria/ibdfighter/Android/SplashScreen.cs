/*
 * Launcher activity that immediately starts MainActivity and passes on its "launchmode" extra.
 * NoHistory keeps this activity off the back stack.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace brivaria.ibdfighter.Android
{
    [Activity(Label = "IBD Fighter", MainLauncher = true, NoHistory = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/Theme.Splash")]
    public class SplashScreen : Activity
    {
        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            var activity = new Intent(this, typeof(MainActivity));
            // Both activities default to "0", so a missing extra yields the same mode on either
            // path.
            activity.PutExtra("launchmode", Intent.GetStringExtra("launchmode") ?? "0");
            StartActivity(activity);
        }
    }
}
