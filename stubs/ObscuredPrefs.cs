// Stand-in for the anti-cheat toolkit's ObscuredPrefs (CodeStage.AntiCheat.ObscuredTypes): string
// prefs kept in memory in a store of their own, apart from PlayerPrefs. Nothing is encrypted.
using System.Collections.Generic;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        static Dictionary<string, string> store = new Dictionary<string, string>();

        public static bool HasKey(string key)
        {
            return store.ContainsKey(key);
        }

        public static string GetString(string key)
        {
            string v;
            return store.TryGetValue(key, out v) ? v : "";
        }

        public static void SetString(string key, string value)
        {
            store[key] = value;
        }

        public static void DeleteKey(string key)
        {
            store.Remove(key);
        }
    }
}
