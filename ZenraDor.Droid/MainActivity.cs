/*
 * Hosts the Xamarin.Forms app on Android and turns hardware barcode-scanner input into
 * "PhysicalKeyboard" messages for shared code. Scans arrive in two ways: as an event from a
 * broadcast receiver, which is forwarded as is, and as key-up events from non-soft keyboards,
 * which OnSystemScanInput buffers character by character until Enter. The fields bShift,
 * lstShiftedIndexes and inputStack hold that buffer between key events. CheckScanInput cleans the
 * buffer and ResetScanData empties it after each send. Back presses go to the popup stack first,
 * and permission results go to the ZXing handler.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Acr.UserDialogs;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;

namespace ZenraDor.Droid
{
    [Activity(Label = "Ellevik Mobile", Icon = "@drawable/ellevik_logo", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Set by a left Shift key-up and consumed by the next printable character, whose position
        /// is then added to lstShiftedIndexes.
        /// </summary>
        bool bShift;
        List<int> lstShiftedIndexes = new List<int>();
        /// <summary>
        /// Characters of the scan in progress; created in OnCreate, replaced by a cleaned copy in
        /// CheckScanInput and cleared after each send.
        /// </summary>
        StringBuilder inputStack;
        ScanReceiver scanReceiver;

        protected override void OnCreate(Bundle bundle)
        {
            inputStack = new StringBuilder();
            // Both layout resources are set before base.OnCreate so the Forms activity can use
            // them when it builds its tab bar and toolbar.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);
            UserDialogs.Init(this);
            Popup.Init(this);
            global::Xamarin.Forms.Forms.Init(this, bundle);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();

            var app = new ZenraDor.App();

            InitializeScanReceiver();
            LoadApplication(app);
        }

        void InitializeScanReceiver()
        {
            //Intialize the Method to Get Input Data from the Scanner
            scanReceiver = new ScanReceiver();
            // Receiver data is sent under the same "PhysicalKeyboard" message as key-by-key scans,
            // so subscribers handle both sources alike.
            scanReceiver.ScanDataReceivedEvent += (s, scanData) =>
                MessagingCenter.Send<string>(scanData, "PhysicalKeyboard");

            //Register our ScanReciever , For More Intents Add on IntentFilter
            var intentFilter = scanReceiver.ProfilIntentFilter;
            Android.App.Application.Context.RegisterReceiver(scanReceiver, intentFilter);
        }

        protected override void OnDestroy()
        {
            // The receiver was registered on the application context in InitializeScanReceiver, so
            // it is unregistered on that same context.
            Android.App.Application.Context.UnregisterReceiver(scanReceiver);
            base.OnDestroy();
        }

        public override bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent keyEvent)
        {
            bool handled = true;
            // Only hardware key events are tried as scan input; soft-keyboard keys, and hardware
            // keys the scan logic does not consume, fall through to the base handler.
            if (!keyEvent.Flags.HasFlag(KeyEventFlags.SoftKeyboard))
            {
                if (!OnSystemScanInput(keyEvent))
                    handled = base.OnKeyUp(keyCode, keyEvent);
            }
            else
            {
                handled = base.OnKeyUp(keyCode, keyEvent);
            }


            return handled;
        }

        bool OnSystemScanInput(KeyEvent keyEvent)
        {
            bool result = false;

            // Shift arrives as its own key-up before the character it modifies, so this flag
            // carries it to the next event.
            if (keyEvent.KeyCode == Keycode.ShiftLeft)
            {
                bShift = true;
            }
            else if ((keyEvent.UnicodeChar != 0) &&
                     (keyEvent.KeyCode != Keycode.Enter) &&
                     (keyEvent.KeyCode != Keycode.Unknown) &&
                     (keyEvent.KeyCode != Keycode.Back) &&
                     (keyEvent.KeyCode != Keycode.VolumeDown) &&
                     (keyEvent.KeyCode != Keycode.VolumeUp))
            {
                if (!bShift)
                {
                    inputStack.Append((char)keyEvent.UnicodeChar);
                }
                else
                {
                    bShift = false;
                    inputStack.Append((char)keyEvent.UnicodeChar);
                    // The index is recorded before any trimming; for example, Shift then 1 on an
                    // empty buffer stores index 0.
                    lstShiftedIndexes.Add(inputStack.Length - 1);
                }

                result = true;
            }

            // An Enter with an empty buffer fails CheckScanInput, leaves result false and passes
            // to the base handler. For example, the key-ups Shift, 1, A, Enter send "!A".
            if ((keyEvent.KeyCode == Keycode.Enter) &&
                CheckScanInput())
            {
                // Send the sequence as a "barcode scanned" message
                MessagingCenter.Send<string>(inputStack.ToString(), "PhysicalKeyboard");

                // reset the input
                ResetScanData();

                result = true;
            }

            return result;
        }

        bool CheckScanInput()
        {
            bool status = false;

            if (inputStack != null && inputStack.Length > 0)
            {
                // Replace the code that cause exception
                foreach (int iShiftedIndex in lstShiftedIndexes)
                {
                    // Only '1' and '3' at shifted positions are mapped to '!' and '#'; other
                    // shifted characters keep the UnicodeChar they arrived with.
                    if (inputStack[iShiftedIndex] == '1')
                    {
                        inputStack.Replace('1', '!', iShiftedIndex, 1);
                    }
                    else if (inputStack[iShiftedIndex] == '3')
                    {
                        inputStack.Replace('3', '#', iShiftedIndex, 1);
                    }
                }

                // Trimming and CR/LF removal run after the shifted replacements, because trimming
                // can move characters away from the recorded indexes.
                inputStack = new StringBuilder(inputStack.ToString().Trim());
                inputStack.Replace( "\r", "");
                inputStack.Replace( "\n", "");

                status = true;
            }

            return status;
        }

        void ResetScanData()
        {
            inputStack.Clear();
            lstShiftedIndexes.Clear();
            bShift = false;
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // ZXing gets the permission result first so it can complete the requests it started,
            // then the base activity handles it too.
            ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Popup.SendBackPressed closes the topmost custom popup unless it is already disappearing
        /// or handles the press itself; the activity's own back handling runs only when no popup is
        /// open.
        /// </summary>
        public override void OnBackPressed() => Popup.SendBackPressed(base.OnBackPressed);
    }
}
