// Stand-in for the Android device (not available here): the hand-held terminal ("Pocket") as the console and the
// tests drive it. Each start is a new process of the app: the app and its stand-ins are loaded into a load
// context of their own (AppProcess), so that their singletons start fresh, as after a restart of the phone's
// process; the device's data folder (settings, SQLite file, device id) is what survives.
//
// Device API (one Pocket a running app; the work is done by Phone inside the app's process):
//   static Pocket Start(string sDataFolder = null)   starts MainActivity; data folder: the argument, else
//                                                     ZENRADOR_DATA, else ~/.zenrador (it is also the app's
//                                                     personal folder: HOME)
//   string Screen()                                   the screen as text
//   void Keys(string sText)                           key strokes of a hardware scanner/keyboard, then Enter
//   void Intent(string sCode)                         a scanner broadcast intent (ScanReceiver's action)
//   void Camera(string sCode, string sFormat = null)  the camera reads a code (ZXing format, EAN_13 by default)
//   void Tap(string sTarget, string sRow = null)      a button, image button, check box or tappable element (x:Name, text or image),
//                                                     in the list row given (index or text) if any
//   void Type(string sEntry, string sText)            focuses an entry (by x:Name or placeholder), sets its Text, then Completed
//   void Select(string sRow, string sList = null)     a list row by index or text, or an item of the picker named
//   void Back()                                       the back button
//   void Answer(string sAnswer)                       the open dialog: ok, cancel, a button, a choice, a text,
//                                                     or "login password" for a login dialog
//   void Do(string sLine)                             one console line (see Program.cs for the syntax)
//   bool WaitIdle(TimeSpan timeout)                   the main thread has nothing to do (false on timeout)
//   bool HasDialog                                    a dialog waits for the user's answer
//   bool IsLoading                                    the loading indicator is shown
//   bool IsClosed                                     the app has closed (back on the last page)
//   IReadOnlyList<string> Errors                      exceptions that escaped work on the main thread
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Text.RegularExpressions;

namespace ZenraDor.Device
{
    /// <summary>
    /// The device running the app.
    /// </summary>
    public sealed class Pocket
    {
        #region Fields
        readonly object oPhone;
        #endregion

        #region Constructor
        Pocket(object phone)
        {
            oPhone = phone;
        }
        #endregion

        #region Start
        /// <summary>
        /// Starts the app in a new process on the device with this data folder.
        /// </summary>
        public static Pocket Start(string sDataFolder = null)
        {
            sDataFolder = sDataFolder
                ?? Environment.GetEnvironmentVariable("ZENRADOR_DATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".zenrador");
            sDataFolder = Path.GetFullPath(sDataFolder);
            Directory.CreateDirectory(sDataFolder);
            Environment.SetEnvironmentVariable("ZENRADOR_DATA", sDataFolder);
            Environment.SetEnvironmentVariable("HOME", sDataFolder);
            // .NET reads the personal folder (Android's files folder, where the app keeps its SQLite file) from here
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", sDataFolder);

            var process = new AppProcess();
            var assembly = process.LoadFromAssemblyName(typeof(Pocket).Assembly.GetName());
            var pocket = new Pocket(assembly.CreateInstance(typeof(Phone).FullName));
            pocket.Call(nameof(Phone.Start));
            return pocket;
        }
        #endregion

        #region Screen and state
        public string Screen()
        {
            return (string)Call(nameof(Phone.Screen));
        }

        public bool WaitIdle(TimeSpan timeout)
        {
            return (bool)Call(nameof(Phone.WaitIdle), (int)timeout.TotalMilliseconds);
        }

        public bool HasDialog
        {
            get { return (bool)Call(nameof(Phone.HasDialog)); }
        }

        public bool IsLoading
        {
            get { return (bool)Call(nameof(Phone.IsLoading)); }
        }

        public bool IsClosed
        {
            get { return (bool)Call(nameof(Phone.IsClosed)); }
        }

        public IReadOnlyList<string> Errors
        {
            get { return (string[])Call(nameof(Phone.Errors)); }
        }
        #endregion

        #region Actions
        public void Keys(string sText)
        {
            Call(nameof(Phone.Keys), sText);
        }

        public void Intent(string sCode)
        {
            Call(nameof(Phone.Intent), sCode);
        }

        public void Camera(string sCode, string sFormat = null)
        {
            Call(nameof(Phone.Camera), sCode, sFormat ?? "EAN_13");
        }

        public void Tap(string sTarget, string sRow = null)
        {
            Call(nameof(Phone.Tap), sTarget, sRow);
        }

        public void Type(string sEntry, string sText)
        {
            Call(nameof(Phone.Type), sEntry, sText);
        }

        public void Select(string sRow, string sList = null)
        {
            Call(nameof(Phone.Select), sRow, sList);
        }

        public void Back()
        {
            Call(nameof(Phone.Back));
        }

        public void Answer(string sAnswer)
        {
            Call(nameof(Phone.Answer), sAnswer);
        }

        /// <summary>
        /// One action written as a console line: verb, then its arguments.
        /// </summary>
        public void Do(string sLine)
        {
            var sVerb = sLine.Trim();
            var sRest = string.Empty;
            var iSpace = sVerb.IndexOf(' ');
            if (iSpace > 0)
            {
                sRest = sVerb.Substring(iSpace + 1).Trim();
                sVerb = sVerb.Substring(0, iSpace);
            }
            var sFirst = sRest;
            var sSecond = (string)null;
            iSpace = sRest.IndexOf(' ');
            if (iSpace > 0)
            {
                sFirst = sRest.Substring(0, iSpace);
                sSecond = sRest.Substring(iSpace + 1).Trim();
            }

            switch (sVerb.ToLowerInvariant())
            {
                case "keys": Keys(sRest); break;
                case "intent": Intent(sRest); break;
                case "camera": Camera(sFirst, sSecond); break;
                case "tap":
                    var iInRow = sRest.LastIndexOf(" in row ", StringComparison.Ordinal);
                    if (iInRow > 0)
                        Tap(sRest.Substring(0, iInRow), sRest.Substring(iInRow + " in row ".Length).Trim());
                    else
                        Tap(sRest);
                    break;
                case "type": Type(sFirst, sSecond ?? string.Empty); break;
                case "select":
                    if (sSecond == null || !Regex.IsMatch(Screen(), "(list|picker) " + Regex.Escape(sFirst) + ":"))
                        Select(sRest);
                    else
                        Select(sSecond, sFirst);
                    break;
                case "back": Back(); break;
                case "answer": Answer(sRest); break;
                default: throw new ArgumentException("Unknown action '" + sVerb + "'");
            }
        }
        #endregion

        #region Internals
        /// <summary>
        /// Calls the phone inside the app's process; its exceptions come out as they were thrown.
        /// </summary>
        object Call(string sMethod, params object[] args)
        {
            try
            {
                return oPhone.GetType().GetMethod(sMethod).Invoke(oPhone, args);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// The app's process: the assemblies beside the device, loaded afresh; the framework is shared.
        /// </summary>
        sealed class AppProcess : AssemblyLoadContext
        {
            public AppProcess() : base("app-" + Guid.NewGuid().ToString("N"))
            {
            }

            protected override Assembly Load(AssemblyName assemblyName)
            {
                var sPath = Path.Combine(AppContext.BaseDirectory, assemblyName.Name + ".dll");
                return File.Exists(sPath) ? LoadFromAssemblyPath(sPath) : null;
            }
        }
        #endregion
    }
}
