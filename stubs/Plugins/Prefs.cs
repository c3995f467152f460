// Stand-in for the device's preferences store that Anti-Cheat's ObscuredPrefs and I2's language
// choice write to: one plain, readable JSON file, so a save can be prepared by hand. Its path
// comes from the setting OBSCURED_PREFS_FILE, by default ~/.standin/prefs.json. Values live in
// memory until Save writes the file; a reset reads the file again. A missing or empty file is
// an empty store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    internal static class PrefsFile
    {
        public const string PathSetting = "OBSCURED_PREFS_FILE";

        private static Dictionary<string, object> values;

        static PrefsFile()
        {
            Engine.Resetting += () => values = null;
        }

        internal static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(PathSetting);
                if (string.IsNullOrEmpty(path))
                    path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".standin", "prefs.json");
                return path;
            }
        }

        internal static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                    values = Read();
                return values;
            }
        }

        private static Dictionary<string, object> Read()
        {
            Dictionary<string, object> read = new Dictionary<string, object>();
            string text = File.Exists(FilePath) ? File.ReadAllText(FilePath) : string.Empty;
            if (text.Trim().Length == 0)
                return read;
            using (JsonDocument document = JsonDocument.Parse(text))
            {
                foreach (JsonProperty property in document.RootElement.EnumerateObject())
                {
                    if (property.Value.ValueKind == JsonValueKind.Number)
                        read[property.Name] = property.Value.GetInt32();
                    else
                        read[property.Name] = property.Value.GetString();
                }
            }
            return read;
        }

        internal static void Write()
        {
            string directory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(FilePath));
            Directory.CreateDirectory(directory);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
            Engine.Record("prefs", "saved " + FilePath);
        }
    }
}
