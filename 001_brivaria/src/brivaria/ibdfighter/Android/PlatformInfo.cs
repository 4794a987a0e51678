/*
 * Reports the device to shared code through the dependency service: the manufacturer and model
 * joined by a space, and the Android release string.
 */
using Xamarin.Forms;

[assembly: Dependency(typeof(brivaria.ibdfighter.Android.PlatformInfo))]
namespace brivaria.ibdfighter.Android
{
    public  class PlatformInfo : IPlatformInfo
    {
        public string GetModel()
        {
            return $"{(global::Android.OS.Build.Manufacturer)} {(global::Android.OS.Build.Model)}";
        }
        public string GetVersion()
        {
            return global::Android.OS.Build.VERSION.Release.ToString();
        }
    }
}
