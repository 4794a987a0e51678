/*
 * Collects app-wide settings in one static class: identity and version strings, store,
 * subscription and analytics addresses, toolbar colours, and the credits list of third-party
 * libraries and icon sets. Apart from the one const, every member is a public static field set
 * once when the class is first touched. All readers therefore share the same objects, and any code
 * may reassign them at run time.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace brivaria.ibdfighter
{
    public static class Constants
    {
        /// <summary>
        /// A const, so its value is copied into each caller at compile time, unlike the static
        /// fields below. It is a six-digit hex text with no leading '#', while BarBackgroundColor
        /// passes a '#'-prefixed text to Color.FromHex.
        /// </summary>
        public const string TILE_HIGHLIGHT = "C7FAA5";

        public static string AppName = "IBD Fighter";
        /// <summary>
        /// Held as literal text, so nothing here ties it to the installed package version.
        /// </summary>
        public static string AppVersion = "1.33";
        public static int AppTableSyncVersion = 1;
        /// <summary>
        /// Package identifier of the app itself; AppInstallerID below differs from it only by its
        /// trailing '.installer' part.
        /// </summary>
        public static string AppID = "com.brivaria.ibdfighter";
        public static string AppInstallerID = "com.brivaria.ibdfighter.installer";

        /// <summary>
        /// Read once, when the class is first initialized: the environment variable overrides the
        /// default collect endpoint when set. The ?? falls back only when GetEnvironmentVariable
        /// returns null, that is when the variable is absent. Changing the variable after startup
        /// has no effect on this field.
        /// </summary>
        public static string GoogleAnalytics_URL = System.Environment.GetEnvironmentVariable("IBDFIGHTER_ANALYTICS_URL") ?? "https://www.google-analytics.com/collect";

        /// <summary>
        /// Store listing links: the Google Play one is a plain http web address, while the App
        /// Store ones use the itms: scheme instead of a web scheme.
        /// </summary>
        public static string GOOGLE_PLAY_URL = "http://play.google.com/store/apps/details?id=com.brivaria.ibdfighter";
        public static string APPSTORE_URL = "itms://itunes.apple.com/us/app/ibd-fighter/id1292798637?mt=8";
        /// <summary>
        /// Subscription management pages, one per store, kept beside the listing links above.
        /// </summary>
        public static string APPSTORE_SUBSCRIPTIONS_URL = "itms://buy.itunes.apple.com/WebObjects/MZFinance.woa/wa/manageSubscriptions";
        public static string GOOGLE_SUBSCRIPTIONS_URL = "https://play.google.com/store/account/subscriptions";
        public static string PRODUCT_ID = "ibdfighter1";
        public static int FEVER_SYMPTOM_ID = 14;

        /// <summary>
        /// Parsed once by Color.FromHex during class initialization and then shared; BarTextColor
        /// beside it is a predefined Color and is not parsed.
        /// </summary>
        public static Color BarBackgroundColor = Color.FromHex("#FA6A2F");
        public static Color BarTextColor = Color.White;

        /// <summary>
        /// Credits list kept in insertion order, one OpenSourceLibrary per entry with Name,
        /// Version, Author, License and Link. Name does not identify an entry: the two icon-set
        /// entries share the same Name, differ only in Author, and neither carries a version. The
        /// List itself is mutable and shared, so adding to it changes what every reader sees.
        /// </summary>
        public static List<OpenSourceLibrary> OpenSourceLibraries = new List<OpenSourceLibrary>
        { new OpenSourceLibrary    { Name  = "ACR User Dialogs for Xamarin and Windows",
                                     Version = "7.1.0",
                                     Author = "Allan Ritchie",
                                     License = "The MIT License (MIT)",
                                     Link = "https://github.com/aritchie/userdialogs/blob/master/LICENSE.md" },
          new OpenSourceLibrary    { Name  = "NETStandard.Library",
                                     Version = "2.0.3",
                                     Author = "Microsoft",
                                     License = "The MIT License (MIT)",
                                     Link = "https://github.com/dotnet/standard/blob/master/LICENSE.TXT" },
          new OpenSourceLibrary    { Name  = "Newtonsoft.Json",
                                     Version = "12.0.3",
                                     Author = "James Newton-King",
                                     License = "The MIT License (MIT)",
                                     Link = "https://raw.githubusercontent.com/JamesNK/Newtonsoft.Json/master/LICENSE.md" },
          new OpenSourceLibrary    { Name  = "Plugin.InAppBilling",
                                     Version = "4.0.2",
                                     Author = "James Montemagno, Redth",
                                     License = "The MIT License (MIT)",
                                     Link = "https://github.com/jamesmontemagno/InAppBillingPlugin/blob/master/LICENSE" },
          new OpenSourceLibrary    { Name  = "SQLite-net",
                                     Version = "1.7.335",
                                     Author = "Frank A. Krueger",
                                     License = "Krueger Systems, Inc.",
                                     Link = "https://raw.githubusercontent.com/praeclarum/sqlite-net/master/LICENSE.md" },
          new OpenSourceLibrary    { Name  = "Units.NET",
                                     Version = "4.83.0",
                                     Author = "Andreas Gullberg Larsen",
                                     License = "The MIT License (MIT)",
                                     Link = "https://github.com/anjdreas/UnitsNet/blob/master/LICENSE" },
          new OpenSourceLibrary    { Name  = "Xam.Plugins.Settings",
                                     Version = "3.1.1",
                                     Author = "James Montemagno",
                                     License = "The MIT License (MIT)",
                                     Link = "https://github.com/jamesmontemagno/SettingsPlugin/blob/master/LICENSE" },
          new OpenSourceLibrary    { Name  = "Xamarin.Essentials",
                                     Version = "1.6.1",
                                     Author = "Microsoft",
                                     License = "The MIT License (MIT)",
                                     Link = "https://www.nuget.org/packages/Xamarin.Essentials/1.5.3.2/license" },
          new OpenSourceLibrary    { Name  = "Xamarin.Forms",
                                     Version = "5.0.0.1931",
                                     Author = "Microsoft",
                                     License = "The MIT License (MIT)",
                                     Link = "https://licenses.nuget.org/MIT" },
          new OpenSourceLibrary    { Name  = "Xamarin.Auth",
                                     Version = "1.7.0",
                                     Author = "Microsoft",
                                     License = "Apache License 2.0 (Apache)",
                                     Link = "https://github.com/xamarin/Xamarin.Auth/blob/master/License.md" },
          new OpenSourceLibrary    { Name  = "Chart.js",
                                     Version = "2.6.0",
                                     Author = "Nick Downie",
                                     License = "The MIT License (MIT)",
                                     Link = "https://github.com/chartjs/Chart.js/blob/master/LICENSE.md" },
          new OpenSourceLibrary    { Name  = "jQuery",
                                     Version = "2.2.4",
                                     Author = "The jQuery Foundation",
                                     License = "The MIT License (MIT)",
                                     Link = "https://jquery.org/license/" },
          new OpenSourceLibrary    { Name  = "Icons licensed by Creative Commons BY 3.0",
                                     Version = "",
                                     Author = "Freepik from www.flaticon.com",
                                     License = "Flaticon Basic License",
                                     Link = "http://creativecommons.org/licenses/by/3.0" },
          new OpenSourceLibrary    { Name  = "Icons licensed by Creative Commons BY 3.0",
                                     Version = "",
                                     Author = "Smashicons from www.flaticon.com ",
                                     License = "Flaticon Basic License",
                                     Link = "http://creativecommons.org/licenses/by/3.0" },
          new OpenSourceLibrary    { Name  = "Swiper",
                                     Version = "4.0.1",
                                     Author = "Vladimir Kharlampidi",
                                     License = "The MIT License (MIT)",
                                     Link = "https://github.com/nolimits4web/Swiper/blob/master/LICENSE" }
        };

        /// <summary>
        /// Heading text for the end user licence agreement; only the heading is held here, not the
        /// agreement body.
        /// </summary>
        public static string EULA_header = "END USER LICENSE AGREEMENT & TERMS OF SERVICE";
    }
}
