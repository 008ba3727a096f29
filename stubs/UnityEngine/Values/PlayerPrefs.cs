// Stand-in for Unity's UnityEngine.PlayerPrefs (the Unity engine cannot be had here): keys kept in PlayerPrefs.json in persistentDataPath, written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static string _path;
        private static Dictionary<string, object> _prefs;

        private static Dictionary<string, object> Prefs
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                // Whenever Application.persistentDataPath differs from the last path read, the
                // stub loads the keys from the file under the new path. In Unity that path is
                // fixed and cannot be set.
                if (path != _path)
                {
                    _path = path;
                    _prefs = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path),
                        new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) : new Dictionary<string, object>();
                }
                return _prefs;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static void SetInt(string key, int value) => Change(p => p[key] = (long)value);
        public static void SetString(string key, string value) => Change(p => p[key] = value);
        public static void DeleteKey(string key) => Change(p => p.Remove(key));
        public static void DeleteAll() => Change(p => p.Clear());

        private static void Change(System.Action<Dictionary<string, object>> change)
        {
            change(Prefs);
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, JsonConvert.SerializeObject(_prefs, Formatting.Indented));
        }
    }
}
