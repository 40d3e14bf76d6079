// Stand-in for the Unity engine's PlayerPrefs (the engine is not here): typed key/value prefs kept in
// PlayerPrefs.json under Application.persistentDataPath, read on first use and written on each Set or Save.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // Each value is stored with a type mark: "i:5", "f:0.5", "s:text".
        static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                return values;
            }
        }

        internal static void Forget()
        {
            values = null;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, "i:");
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, "s:") ?? defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static void SetString(string key, string value)
        {
            Set(key, "s:" + value);
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        // A value stored as another type reads as missing, as Unity's typed getters do.
        static string Get(string key, string mark)
        {
            string v;
            return Values.TryGetValue(key, out v) && v.StartsWith(mark) ? v.Substring(2) : null;
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }
    }
}
