// Stand-in for UnityEngine's PlayerPrefs: string keys kept in memory and saved to a JSON file under the data root.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> s_Values = new Dictionary<string, string>();
        static string s_File;

        internal static void Load(string file)
        {
            s_File = file;
            s_Values.Clear();
            if (file != null && File.Exists(file))
            {
                Dictionary<string, string> read = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file));
                if (read != null)
                {
                    foreach (KeyValuePair<string, string> kv in read)
                    {
                        s_Values[kv.Key] = kv.Value;
                    }
                }
            }
        }

        public static void SetString(string key, string value)
        {
            StandIn.Driver.Touch();
            s_Values[key] = value ?? "";
        }

        public static string GetString(string key)
        {
            StandIn.Driver.Touch();
            string v;
            return s_Values.TryGetValue(key, out v) ? v : "";
        }

        public static bool HasKey(string key)
        {
            StandIn.Driver.Touch();
            return s_Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            s_Values.Remove(key);
        }

        public static void Save()
        {
            // Nothing is written until Load has named a file, whereas Unity's Save always writes
            // to the platform's store.
            if (s_File == null)
            {
                return;
            }
            string dir = Path.GetDirectoryName(s_File);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            File.WriteAllText(s_File, JsonSerializer.Serialize(s_Values, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
