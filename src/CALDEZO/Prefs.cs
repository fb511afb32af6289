using UnityEngine;

namespace CALDEZO.IO
{
    /// <summary>
    /// PlayerPrefs under the same raw keys, so plain PlayerPrefs reads see these values. A bool is
    /// stored as an int; a missing key gives 0, "" or false.
    /// </summary>
    public static class Prefs
    {
        public static bool HasKey(string key) => PlayerPrefs.HasKey(key);

        public static void DeleteKey(string key) => PlayerPrefs.DeleteKey(key);

        public static int GetInt(string key) => PlayerPrefs.GetInt(key, 0);

        public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);

        public static string GetString(string key) => PlayerPrefs.GetString(key, string.Empty);

        public static void SetString(string key, string value) => PlayerPrefs.SetString(key, value);

        public static bool GetBool(string key) => PlayerPrefs.GetInt(key, 0) != 0;

        public static void SetBool(string key, bool value) => PlayerPrefs.SetInt(key, value ? 1 : 0);
    }
}
