// Stand-in for Mono.Android (not available here): the [Activity] attribute; the device starts the activity
// marked MainLauncher = true (Activity.StartMainLauncher).
using System;
using Android.Content.PM;

namespace Android.App
{
    /// <summary>
    /// Declares an activity of the app, as the manifest would.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }

        /// <summary>
        /// The activity the launcher starts.
        /// </summary>
        public bool MainLauncher { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }
    }
}
