// Stand-in for Xamarin.Forms.Platform.Android (not available here): FormsAppCompatActivity, the activity that
// hosts a Xamarin.Forms application: LoadApplication starts it (Application.SendStart), the back button is
// offered to its pages first (Xamarin.Forms.Internals.Screen.SendBackButtonPressed) and, when none handles
// it, closes the activity. Nothing is drawn, so the layout resources are only kept.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// An Android activity showing a Xamarin.Forms application.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        #region Properties
        /// <summary>
        /// Layout of the tab bar.
        /// </summary>
        public static int TabLayoutResource { get; set; }

        /// <summary>
        /// Layout of the tool bar.
        /// </summary>
        public static int ToolbarResource { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Makes the application the current one and starts it.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            // Starts here at once; Xamarin.Forms sends the start when the activity reaches
            // OnStart.
            application.SendStart();
        }

        /// <summary>
        /// The back button goes to the pages first; when none handles it, the activity closes.
        /// </summary>
        public override void OnBackPressed()
        {
            if (Screen.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }
        #endregion
    }
}
