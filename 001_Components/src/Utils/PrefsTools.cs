/*
 * Thin wrappers that read and write string values in PlayerPrefs.
 */
using UnityEngine;

namespace Components.Utils
{
    /// <summary>
    /// Strings kept in PlayerPrefs.
    /// </summary>
    public static class PrefsTools
    {
        public static string LoadStringData(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public static void SaveStringData(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            // Writes the prefs to disk now instead of when the application quits.
            PlayerPrefs.Save();
        }
    }
}
