// Stand-in for UnityEngine.PlayerPrefs (Unity engine), written for this project's callers: the
// preferences are kept in a JSON file (PlayerPrefs.json) under Application.persistentDataPath,
// written on each Set, DeleteKey and Save, and read again when that folder changes.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static readonly object gate = new object();
        private static JObject values;
        private static string loadedFrom;

        /// <summary>The values of the current data folder, loaded from its file the first time or when the folder moved.</summary>
        private static JObject Values
        {
            get
            {
                string folder = Application.persistentDataPath;
                if (values == null || loadedFrom != folder)
                {
                    values = Read(Path.Combine(folder, FileName));
                    loadedFrom = folder;
                }
                return values;
            }
        }

        private static JObject Read(string file)
        {
            if (!File.Exists(file)) return new JObject();
            try
            {
                return JObject.Parse(File.ReadAllText(file));
            }
            catch (JsonException e)
            {
                Debug.LogWarning("PlayerPrefs: unreadable file " + file + " (" + e.Message + "), starting empty");
                return new JObject();
            }
        }

        private static void Write()
        {
            Directory.CreateDirectory(loadedFrom);
            File.WriteAllText(Path.Combine(loadedFrom, FileName), values.ToString(Formatting.Indented));
        }

        private static void Set(string key, JToken value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (gate)
            {
                Values[key] = value;
                Write();
            }
        }

        public static void SetInt(string key, int value) => Set(key, new JValue(value));

        public static void SetString(string key, string value) => Set(key, new JValue(value ?? ""));

        /// <summary>The stored int, or the default when the key is missing or holds another type.</summary>
        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (gate)
            {
                return Values.TryGetValue(key, out var token) && token.Type == JTokenType.Integer ? (int)token : defaultValue;
            }
        }

        /// <summary>The stored string, or the default when the key is missing or holds another type.</summary>
        public static string GetString(string key, string defaultValue = "")
        {
            lock (gate)
            {
                return Values.TryGetValue(key, out var token) && token.Type == JTokenType.String ? (string)token : defaultValue;
            }
        }

        public static bool HasKey(string key)
        {
            lock (gate)
            {
                return Values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                if (Values.Remove(key)) Write();
            }
        }

        public static void Save()
        {
            lock (gate)
            {
                _ = Values;
                Write();
            }
        }
    }
}
