// Stand-in for UnityEngine.PlayerPrefs (Unity engine): written for this project, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Preferences kept in memory for the life of the process.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static void SetString(string key, string value)
        {
            strings[key] = value;
        }


        public static string GetString(string key, string defaultValue)
        {
            string value;
            return strings.TryGetValue(key, out value) ? value : defaultValue;
        }


        public static void DeleteKey(string key)
        {
            strings.Remove(key);
        }

        public static void Save()
        {
        }
    }
}
