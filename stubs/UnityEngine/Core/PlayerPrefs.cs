// Stand-in for UnityEngine (plain stand-in of the engine): PlayerPrefs. Kept in memory, loaded
// lazily from "PlayerPrefs.txt" in Application.persistentDataPath (reloaded when the host points
// that path elsewhere) and written there by Save. One entry per line: type, key, value (escaped).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    values = new Dictionary<string, object>();
                    loadedFrom = path;
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length != 3)
                            {
                                continue;
                            }
                            string key = Uri.UnescapeDataString(parts[1]);
                            string raw = Uri.UnescapeDataString(parts[2]);
                            switch (parts[0])
                            {
                                case "i": values[key] = int.Parse(raw, CultureInfo.InvariantCulture); break;
                                case "f": values[key] = float.Parse(raw, CultureInfo.InvariantCulture); break;
                                default: values[key] = raw; break;
                            }
                        }
                    }
                }
                return values;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }

        /// <summary>
        /// Only this method writes the file. Unity also saves PlayerPrefs by itself when the
        /// application quits, but here anything set after the last Save is lost. Unity keeps the
        /// values in the platform's own store, such as the registry on Windows or a plist on macOS,
        /// not in a text file.
        /// </summary>
        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string raw = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Uri.EscapeDataString(pair.Key)).Append('\t').Append(Uri.EscapeDataString(raw)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
        }
    }
}
