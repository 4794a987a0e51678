using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace brivaria.ibdfighter.Helpers
{
	/// <summary>
	/// This is the Settings static class that can be used in your Core solution or in any
	/// of your client applications. All settings are laid out the same exact way with getters
	/// and setters. 
	/// </summary>
	/// 
	public static class Settings
	{
        //Keys
        private const string SettingsKey = "settings_key";
        /// <summary>
        /// The whole AppContext is stored as one JSON string under this key, so renaming it loses
        /// every saved sequence number and the install id.
        /// </summary>
        private const string ContextKey = "context_key";

        //Defaults
        private static readonly string SettingsDefault = string.Empty;
        private static readonly string ContextDefault = string.Empty;

        /// <summary>
        /// Resolved on each access, so every read and write goes straight to the platform store and
        /// nothing here caches values.
        /// </summary>
        static ISettings AppSettings
		{
			get
			{
				return CrossSettings.Current;
			}
		}

		#region Setting Constants

        /// <summary>
        /// clear everything
        /// </summary>
        public static void Clear()
        {
            // Both strings are reset to empty before the store is wiped; Load in UserSettings and
            // AppContext treats an empty string as "nothing saved" and keeps the constructor
            // defaults.
            ApplicationSettings = SettingsDefault;
            ApplicationContext = ContextDefault;
            AppSettings.Clear();
        }

        /// <summary>
        /// load a property's value
        /// </summary>
        public static string Load(string key, string def)
        {
            // Returns def when the key has never been written; Load and Save share the same store
            // as the two properties below, so a key equal to "settings_key" or "context_key" would
            // overwrite them.
            return AppSettings.GetValueOrDefault(key, def);
        }

        /// <summary>
        /// save some value
        /// </summary>
        public static void Save(string key, string value)
        {
            AppSettings.AddOrUpdateValue(key, value);
        }

        /// <summary>
        /// Gets or sets application settings.
        /// </summary>
        public static string ApplicationSettings
        {
            get
            {
                // Yields an empty string until UserSettings.Save has run once.
                return AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SettingsKey, value);
            }
        }

        /// <summary>
        /// Gets or sets application context.
        /// </summary>
        public static string ApplicationContext
        {
            get
            {
                // Yields an empty string until AppContext.Save has run once.
                return AppSettings.GetValueOrDefault(ContextKey, ContextDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ContextKey, value);
            }
        }

        #endregion

    }
}
