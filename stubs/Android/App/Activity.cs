// Stand-in for Mono.Android (not available here): Android.App.Activity and its lifecycle as the device drives it.
//
// Device-facing hooks of the Android stand-in (call them on the Xamarin.Forms main thread, as Android would):
// - Activity.StartMainLauncher(Assembly): creates the activity marked [Activity(MainLauncher = true)] in the
//   assembly and runs its OnCreate(null); returns it. PerformCreate(Bundle) runs OnCreate of an activity.
// - activity.OnKeyUp(Keycode, new KeyEvent(...)): a key stroke (hardware scanner/keyboard). KeyEvent computes
//   UnicodeChar from the key code and MetaKeyStates.ShiftOn; KeyEventFlags.SoftKeyboard marks the soft keyboard.
//   A Back key that nothing handles calls OnBackPressed.
// - activity.OnBackPressed(): the back button. When nothing handles it the activity finishes: IsFinishing
//   becomes true and the event Finished is raised (the app is closed).
// - Application.Context.SendBroadcast(new Intent(action).PutExtra(name, value)): delivers the intent at once
//   to every receiver registered with a filter matching the action.
// - activity.OnRequestPermissionsResult(requestCode, permissions, grantResults): a permission answer.
// - The device's data folder (Settings.Secure.AndroidId is kept there, so is Plugin.Settings' file): the folder
//   named by the environment variable ZENRADOR_DATA, else <Environment.SpecialFolder.Personal>/.zenrador.
// - PackageManager.GetPackageInfo reads AndroidManifest.xml beside the app's assemblies (AppContext.BaseDirectory).
using System;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// A screen of the app.
    /// </summary>
    public class Activity : Context
    {
        #region Events
        /// <summary>
        /// Raised when the activity finishes (the app is closed).
        /// </summary>
        public event EventHandler Finished;
        #endregion

        #region Properties
        /// <summary>
        /// True once the activity has finished.
        /// </summary>
        public bool IsFinishing { get; private set; }
        #endregion

        #region Lifecycle
        /// <summary>
        /// Creates the activity marked MainLauncher in the assembly and runs its OnCreate, as the launcher does.
        /// </summary>
        public static Activity StartMainLauncher(Assembly assembly)
        {
            var type = assembly.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(type);
            activity.PerformCreate(null);
            return activity;
        }

        /// <summary>
        /// Runs OnCreate, as Android does when it starts the activity.
        /// </summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// Closes the activity.
        /// </summary>
        public void Finish()
        {
            if (IsFinishing)
                return;
            // This stub runs OnDestroy at once inside Finish. On Android, finish only asks for the
            // close, and the system calls onPause, onStop and then onDestroy later.
            IsFinishing = true;
            OnDestroy();
            Finished?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the activity is destroyed, once it has finished.
        /// </summary>
        protected virtual void OnDestroy()
        {
        }
        #endregion

        #region Input
        /// <summary>
        /// A key was released; the Back key presses back, other keys are not handled.
        /// </summary>
        public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                OnBackPressed();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The back button: with nothing left to go back to, the activity finishes.
        /// </summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }
        #endregion
    }
}
