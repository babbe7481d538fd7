// Stand-in for Mono.Android (not available here): Android.Provider.Settings.Secure; the AndroidId of this
// device is made once and kept in "android_id" of the device's data folder (ZENRADOR_DATA, else
// <Environment.SpecialFolder.Personal>/.zenrador).
using System;
using System.IO;
using Android.Content;

namespace Android.Provider
{
    /// <summary>
    /// System settings.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Secure system settings.
        /// </summary>
        public static class Secure
        {
            #region Constants
            public const string AndroidId = "android_id";
            #endregion

            #region Methods
            /// <summary>
            /// The value of the setting; AndroidId is this device's id (16 hex digits), other names give null.
            /// </summary>
            public static string GetString(ContentResolver resolver, string name)
            {
                // Other settings give null here; Android returns their stored values.
                if (name != AndroidId)
                    return null;

                var sFolder = Environment.GetEnvironmentVariable("ZENRADOR_DATA");
                if (string.IsNullOrEmpty(sFolder))
                    sFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".zenrador");
                var sPath = Path.Combine(sFolder, AndroidId);
                lock (typeof(Secure))
                {
                    if (!File.Exists(sPath))
                    {
                        Directory.CreateDirectory(sFolder);
                        File.WriteAllText(sPath, Convert.ToHexString(Guid.NewGuid().ToByteArray(), 0, 8).ToLowerInvariant());
                    }
                    return File.ReadAllText(sPath).Trim();
                }
            }
            #endregion
        }
    }
}
