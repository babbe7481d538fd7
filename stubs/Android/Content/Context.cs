// Stand-in for Mono.Android (not available here): Android.Content.Context with the package manager, the
// package name (from the app's AndroidManifest.xml), the content resolver and the broadcast receivers.
using System.Collections.Generic;
using System.Linq;
using Android.Content.PM;

namespace Android.Content
{
    /// <summary>
    /// Access to the app's environment.
    /// </summary>
    public class Context
    {
        #region Fields
        /// <summary>
        /// Receivers registered by every context of the process, with their filter and context.
        /// </summary>
        static readonly List<(BroadcastReceiver receiver, IntentFilter filter, Context context)> lstReceivers =
            new List<(BroadcastReceiver, IntentFilter, Context)>();

        static readonly ContentResolver contentResolver = new ContentResolver();
        static readonly PackageManager packageManager = new PackageManager();
        #endregion

        #region Properties
        public PackageManager PackageManager
        {
            get { return packageManager; }
        }

        /// <summary>
        /// The package of the app, as its manifest declares it.
        /// </summary>
        public string PackageName
        {
            get { return PackageManager.ReadManifest().PackageName; }
        }

        public ContentResolver ContentResolver
        {
            get { return contentResolver; }
        }
        #endregion

        #region Broadcasts
        /// <summary>
        /// Registers a receiver for the intents matching the filter.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (lstReceivers)
            {
                lstReceivers.Add((receiver, filter, this));
            }
            // Always null; Android returns a matching sticky intent, if any.
            return null;
        }

        /// <summary>
        /// Unregisters a receiver registered by this context.
        /// </summary>
        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (lstReceivers)
            {
                // Unregistered receiver ignored; Android throws IllegalArgumentException.
                lstReceivers.RemoveAll(r => r.receiver == receiver && r.context == this);
            }
        }

        /// <summary>
        /// Delivers the intent, on the calling thread, to every receiver whose filter has its action.
        /// </summary>
        public void SendBroadcast(Intent intent)
        {
            List<(BroadcastReceiver receiver, IntentFilter filter, Context context)> lstMatching;
            lock (lstReceivers)
            {
                lstMatching = lstReceivers.Where(r => r.filter.HasAction(intent.Action)).ToList();
            }
            // Synchronous; Android delivers later, on the main thread.
            foreach (var registration in lstMatching)
                registration.receiver.OnReceive(registration.context, intent);
        }
        #endregion
    }
}
