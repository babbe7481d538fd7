// Stand-in for Xam.Plugins.Settings (Plugin.Settings, not available here): CrossSettings.Current, the
// settings of the app kept in a file of the device's data folder.
// Device-facing: the data folder is the one named by the environment variable ZENRADOR_DATA, else
// <Environment.SpecialFolder.Personal>/.zenrador; the values are in "settings.json" there (name -> text).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    /// <summary>
    /// Entry point of the settings plugin.
    /// </summary>
    public static class CrossSettings
    {
        #region Properties
        /// <summary>
        /// The settings of the app.
        /// </summary>
        public static ISettings Current { get; } = new SettingsFile();
        #endregion
    }

    /// <summary>
    /// Settings read from and written to the file at each call, so that every value written survives the app.
    /// </summary>
    internal class SettingsFile : ISettings
    {
        #region Fields
        readonly object oLock = new object();
        #endregion

        #region ISettings
        public string GetValueOrDefault(string key, string defaultValue)
        {
            return Read(key) ?? defaultValue;
        }

        public int GetValueOrDefault(string key, int defaultValue)
        {
            var sValue = Read(key);
            return sValue == null ? defaultValue : int.Parse(sValue, CultureInfo.InvariantCulture);
        }

        public bool AddOrUpdateValue(string key, string value)
        {
            return Write(key, value);
        }

        public bool AddOrUpdateValue(string key, int value)
        {
            return Write(key, value.ToString(CultureInfo.InvariantCulture));
        }
        #endregion

        #region File
        /// <summary>
        /// Path of the settings file in the device's data folder.
        /// </summary>
        static string FilePath
        {
            get
            {
                var sFolder = Environment.GetEnvironmentVariable("ZENRADOR_DATA");
                if (string.IsNullOrEmpty(sFolder))
                    sFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".zenrador");
                return Path.Combine(sFolder, "settings.json");
            }
        }

        static Dictionary<string, string> Load(string sPath)
        {
            return File.Exists(sPath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(sPath))
                : new Dictionary<string, string>();
        }

        string Read(string key)
        {
            lock (oLock)
            {
                return Load(FilePath).TryGetValue(key, out var sValue) ? sValue : null;
            }
        }

        /// <summary>
        /// Stores the value; false when it was already the stored one.
        /// </summary>
        bool Write(string key, string value)
        {
            lock (oLock)
            {
                var sPath = FilePath;
                var values = Load(sPath);
                if (values.TryGetValue(key, out var sOld) && sOld == value)
                    return false;

                values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(sPath));
                File.WriteAllText(sPath, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
                return true;
            }
        }
        #endregion
    }
}
