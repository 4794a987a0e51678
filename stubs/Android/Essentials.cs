// Stand-in for Xamarin.Essentials (not referenced by the shared code): the platform initialisation the app's activity calls.
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// Essentials keeps the activity for its APIs; the app calls none of them.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }
}
