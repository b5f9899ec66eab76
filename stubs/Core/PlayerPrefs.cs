// Stand-in for UnityEngine.PlayerPrefs (UnityEngine.CoreModule): preferences kept in a file in the working folder.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Only floats are kept, in a tab-separated text file read on first use, while Unity also
    /// stores ints and strings in platform storage.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static string filePath = "PlayerPrefs.txt";
        private static Dictionary<string, float> values;

        private static Dictionary<string, float> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, float>();
                if (File.Exists(filePath))
                {
                    foreach (string line in File.ReadAllLines(filePath))
                    {
                        int tab = line.LastIndexOf('\t');
                        if (tab > 0 && float.TryParse(line.Substring(tab + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
                        {
                            values[line.Substring(0, tab)] = v;
                        }
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static float GetFloat(string key)
        {
            return Values.TryGetValue(key, out float v) ? v : 0f;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (KeyValuePair<string, float> pair in Values)
            {
                lines.Add(pair.Key + "\t" + pair.Value.ToString("R", CultureInfo.InvariantCulture));
            }
            File.WriteAllLines(filePath, lines);
        }

        // Forget what was read, so the file is read again (a new start of the program).
        internal static void Reload()
        {
            values = null;
        }
    }
}
