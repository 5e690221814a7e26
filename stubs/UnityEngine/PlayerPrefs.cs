// Stand-in for Unity's PlayerPrefs (engine stand-in, not Unity's code): one plain text file (key, type, value per line) at Driver.PrefsPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        static string path;
        static Dictionary<string, object> data;

        internal static string Path { get { return path; } set { path = value; data = null; } }

        public static int GetInt(string key, int defaultValue = 0) { object v; return Data().TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { object v; return Data().TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { object v; return Data().TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        /// <summary>
        /// Each Set here writes the whole file at once through Save, while Unity keeps changes in
        /// memory until Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Data()[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Data()[key] = value; Save(); }
        public static void SetString(string key, string value) { Data()[key] = value ?? ""; Save(); }
        public static bool HasKey(string key) { return Data().ContainsKey(key); }
        /// <summary>
        /// DeleteKey and DeleteAll also write the file at once here, unlike Unity, which waits for
        /// Save or quit.
        /// </summary>
        public static void DeleteKey(string key) { if (Data().Remove(key)) Save(); }
        public static void DeleteAll() { Data().Clear(); Save(); }

        public static void Save()
        {
            if (path == null || data == null) return;
            var sb = new StringBuilder();
            foreach (var kv in data)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string val = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture)
                    : kv.Value is int ? ((int)kv.Value).ToString(CultureInfo.InvariantCulture) : (string)kv.Value;
                sb.Append(Esc(kv.Key)).Append('\t').Append(type).Append('\t').Append(Esc(val)).Append('\n');
            }
            File.WriteAllText(path, sb.ToString());
        }

        static Dictionary<string, object> Data()
        {
            if (data != null) return data;
            data = new Dictionary<string, object>();
            if (path == null || !File.Exists(path)) return data;
            foreach (var line in File.ReadAllLines(path))
            {
                var parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unesc(parts[0]), val = Unesc(parts[2]);
                if (parts[1] == "i") data[key] = int.Parse(val, CultureInfo.InvariantCulture);
                else if (parts[1] == "f") data[key] = float.Parse(val, CultureInfo.InvariantCulture);
                else data[key] = val;
            }
            return data;
        }

        static string Esc(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unesc(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
