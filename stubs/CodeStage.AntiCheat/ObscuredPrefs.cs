// Stand-in for CodeStage Anti-Cheat's ObscuredPrefs: the prefs kept as plain text, in one file in the working folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        /// <summary>
        /// Values are kept unencrypted in a file here, whereas ObscuredPrefs encrypts them into
        /// Unity's PlayerPrefs.
        /// </summary>
        private const string PrefsFile = "prefs.json";

        private static Dictionary<string, string> Load()
        {
            return File.Exists(PrefsFile)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(PrefsFile))
                : new Dictionary<string, string>();
        }

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> prefs = Load();
            prefs[key] = value;
            File.WriteAllText(PrefsFile, JsonSerializer.Serialize(prefs));
        }

        public static string GetString(string key)
        {
            return Load().TryGetValue(key, out string value) ? value : string.Empty;
        }

        public static bool HasKey(string key)
        {
            return Load().ContainsKey(key);
        }
    }
}
