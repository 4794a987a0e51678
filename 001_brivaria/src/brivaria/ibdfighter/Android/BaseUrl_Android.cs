/*
 * Supplies the Android asset folder as a base URL through the Xamarin.Forms dependency service.
 */
using Xamarin.Forms;
using brivaria.ibdfighter;
[assembly: Dependency(typeof(brivaria.ibdfighter.Android.BaseUrl_Android))]


namespace brivaria.ibdfighter.Android
{
    public class BaseUrl_Android : IBaseUrl
    {

        public string Get()
        {
            return "file:///android_asset/";
        }

    }
}
