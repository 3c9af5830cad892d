// Stand-in for Unity's UnityEngine.PlayerPrefs: int and string values by key, kept in a JSON
// file (playerprefs.json) under Application.persistentDataPath, written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null) Load();
                return s_Values;
            }
        }

        internal static void Reload() { s_Values = null; }

        static void Load()
        {
            s_Values = new Dictionary<string, object>();
            string path = FilePath;
            if (!File.Exists(path)) return;
            JObject o;
            using (JsonTextReader reader = new JsonTextReader(new StringReader(File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None })
                o = JObject.Load(reader);
            foreach (JProperty p in o.Properties())
            {
                JObject v = p.Value as JObject;
                if (v == null) continue;
                string type = (string)v["type"];
                JToken value = v["value"];
                if (type == "int") s_Values[p.Name] = (int)value;
                else s_Values[p.Name] = (string)value;
            }
        }

        public static void Save()
        {
            JObject o = new JObject();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string type = kv.Value is int ? "int" : "string";
                o[kv.Key] = new JObject { ["type"] = type, ["value"] = JToken.FromObject(kv.Value) };
            }
            File.WriteAllText(FilePath, o.ToString(Formatting.Indented));
        }

        static void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            Values[key] = value;
            // Writes the file on every change, where Unity keeps changes in memory until Save or
            // the application quits.
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        // A key holding another type reads as the default, as in Unity.
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return key != null && Values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            return key != null && Values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static bool HasKey(string key) { return key != null && Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (key != null && Values.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }
}
