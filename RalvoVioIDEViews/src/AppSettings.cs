using System;
using Xamarin.Essentials;

namespace ApkTemplate
{
    /// <summary>
    /// The app's settings, kept in the app's preferences. It lives beside the views, not in the app, so that no
    /// project reference runs in a circle.
    /// </summary>
    public static class AppSettings
    {
        /// <summary>
        /// Gets the setting stored under the key, or the type's default when none is stored.
        /// </summary>
        public static T? GetValue<T>(string key)
        {
            var value = Preferences.Get(key, null);
            return value == null ? default : (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
