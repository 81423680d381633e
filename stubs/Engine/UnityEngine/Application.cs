// Stand-in for UnityEngine.Application and PlayerPrefs: not Unity. Paths are settable by a host;
// PlayerPrefs live in PlayerPrefs.json in the persistent data folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Application
    {
        private static string persistentPath;

        /// <summary>
        /// GAME_DATA_PATH when set, else a folder under the user's local data.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (persistentPath == null)
                {
                    persistentPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                    if (string.IsNullOrEmpty(persistentPath))
                    {
                        persistentPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HopGame");
                    }
                    Directory.CreateDirectory(persistentPath);
                }
                return persistentPath;
            }
            // Unity's persistentDataPath has no setter; here a host may point it elsewhere, and
            // the folder is created at once.
            set
            {
                persistentPath = value;
                Directory.CreateDirectory(value);
            }
        }

        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static event Action quitting;

        public static void Quit()
        {
            // Only raises quitting, and unlike Unity the process keeps running.
            quitting?.Invoke();
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        /// <summary>
        /// Reads the file on first use, and again when the data folder changed.
        /// </summary>
        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out object value) && value is long number ? (int)number : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out object value) && value is string text ? text : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, (long)value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Every set rewrites the whole file at once, whereas Unity keeps changes in memory
            // until PlayerPrefs.Save or quit.
            File.WriteAllText(loadedFrom, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }
}
