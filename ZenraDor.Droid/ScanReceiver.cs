using System;

using Android.Content;

namespace ZenraDor.Droid
{
    /// <summary>
    /// Reçoit les codes lus par le scanner de l'appareil, que son profil envoie en intent diffusé
    /// (action ScanAction, code dans l'extra ScanDataExtra)
    /// </summary>
    public class ScanReceiver : BroadcastReceiver
    {
        #region Constants

        /// <summary>
        /// Action de l'intent envoyé par le profil du scanner
        /// </summary>
        public const string ScanAction = "com.ellevik.mobile.SCAN";

        /// <summary>
        /// Extra de l'intent qui porte le code lu
        /// </summary>
        public const string ScanDataExtra = "com.ellevik.mobile.SCAN_DATA";

        #endregion

        #region Properties

        /// <summary>
        /// Le filtre d'intent du profil du scanner
        /// </summary>
        public IntentFilter ProfilIntentFilter { get; } = new IntentFilter(ScanAction);

        #endregion

        #region Events

        /// <summary>
        /// Levé avec le code lu
        /// </summary>
        public event EventHandler<string> ScanDataReceivedEvent;

        #endregion

        #region Overriden methods

        /// <summary>
        /// Runs for each broadcast that passes ProfilIntentFilter. Intents with another action, or
        /// with a missing or empty code, are ignored, so subscribers never receive null or an empty
        /// string.
        /// </summary>
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent != null && intent.Action == ScanAction)
            {
                string sCode = intent.GetStringExtra(ScanDataExtra);

                if (!string.IsNullOrEmpty(sCode))
                {
                    // A code that arrives before anyone subscribes is dropped.
                    ScanDataReceivedEvent?.Invoke(this, sCode);
                }
            }
        }

        #endregion
    }
}
