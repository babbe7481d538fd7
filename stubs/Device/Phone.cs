// Stand-in for the Android device (not available here): the phone inside the app's process. It starts the
// launcher activity as Android does, runs the main thread, turns the user's actions into the app's input
// (key events, broadcast intents, camera reads, taps, typing, list rows, back button, dialog answers) and shows
// the screen as text (ScreenText). Pocket.cs calls it across the process boundary with plain values only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZenraDor.Droid;
using ZenraDor.Services;
using ZXing.Net.Mobile.Forms;

namespace ZenraDor.Device
{
    /// <summary>
    /// The phone running the app.
    /// </summary>
    public class Phone
    {
        #region Constants
        /// <summary>
        /// How long an action waits for a busy main thread.
        /// </summary>
        const int iMainThreadTimeoutMs = 30000;

        /// <summary>
        /// Shifted characters of the digit keys, as on a US keyboard.
        /// </summary>
        const string sShiftedDigits = ")!@#$%^&*(";
        #endregion

        #region Fields
        Activity activity;
        DateTime dtLastAction;
        readonly List<string> lstErrors = new List<string>();
        #endregion

        #region Start
        /// <summary>
        /// Starts the activity marked MainLauncher in the app's assemblies, on the main thread.
        /// </summary>
        public void Start()
        {
            MainThread.UnhandledException += (s, ex) =>
            {
                lock (lstErrors)
                    lstErrors.Add(ex.ToString());
                Console.Error.WriteLine("Unhandled exception on the main thread: " + ex);
            };
            dtLastAction = DateTime.Now;

            var context = AssemblyLoadContext.GetLoadContext(typeof(ScanReceiver).Assembly);
            var appAssembly = context.Assemblies
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == typeof(Activity).Assembly.GetName().Name))
                .First(a => a.GetTypes().Any(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
            OnMain(() => activity = Activity.StartMainLauncher(appAssembly));
        }
        #endregion

        #region State
        public string Screen()
        {
            return Read(() => ScreenText.Render(dtLastAction));
        }

        public bool WaitIdle(int iTimeoutMs)
        {
            return MainThread.WaitIdle(TimeSpan.FromMilliseconds(iTimeoutMs));
        }

        public bool HasDialog()
        {
            return Dialogs().Dialogs.Count > 0 || Alerts.Pending.Count > 0;
        }

        public bool IsLoading()
        {
            return Dialogs().IsLoading;
        }

        public bool IsClosed()
        {
            return activity.IsFinishing;
        }

        public string[] Errors()
        {
            lock (lstErrors)
                return lstErrors.ToArray();
        }
        #endregion

        #region Actions
        /// <summary>
        /// Key strokes as the hardware scanner sends them: each character (Shift first when needed), then Enter.
        /// </summary>
        public void Keys(string sText)
        {
            Begin();
            foreach (var c in sText)
            {
                var (code, bShift) = KeyOf(c);
                if (bShift)
                    Key(Keycode.ShiftLeft, MetaKeyStates.None);
                Key(code, bShift ? MetaKeyStates.ShiftOn | MetaKeyStates.ShiftLeftOn : MetaKeyStates.None);
            }
            Key(Keycode.Enter, MetaKeyStates.None);
        }

        /// <summary>
        /// The scanner's broadcast intent with the code, delivered on the main thread as Android does.
        /// </summary>
        public void Intent(string sCode)
        {
            Begin();
            OnMain(() => Android.App.Application.Context.SendBroadcast(
                new Android.Content.Intent(ScanReceiver.ScanAction).PutExtra(ScanReceiver.ScanDataExtra, sCode)));
        }

        /// <summary>
        /// The camera reads a code: delivered to the open scanner page from the camera's thread.
        /// </summary>
        public void Camera(string sCode, string sFormat)
        {
            Begin();
            var format = (ZXing.BarcodeFormat)Enum.Parse(typeof(ZXing.BarcodeFormat), sFormat, true);
            var page = Read(() => Screen_VisiblePages().OfType<ZXingScannerPage>().LastOrDefault());
            if (page == null)
                throw new InvalidOperationException("No camera is open");
            if (!page.DeliverScan(sCode, format))
                throw new InvalidOperationException("The camera is not scanning");
        }

        /// <summary>
        /// Taps a button, an image button, a check box (ticks or unticks it) or an element with a tap gesture, found by
        /// x:Name, by its text or by its image (a check box also by the label after it); inside the list row given, if any.
        /// </summary>
        public void Tap(string sTarget, string sRow)
        {
            Begin();
            OnMain(() =>
            {
                var scope = sRow == null ? null : ScreenText.Walk(Row(sRow, null).Item2);
                var element = Find(sTarget, e => e is Button || e is ImageButton || e is CheckBox || TappableOf(e) != null, scope);
                if (element is Button button)
                    button.SendClicked();
                else if (element is ImageButton imageButton)
                    imageButton.SendClicked();
                else if (element is CheckBox checkBox)
                    checkBox.IsChecked = !checkBox.IsChecked;
                else
                {
                    var tappable = TappableOf(element);
                    foreach (var tap in tappable.GestureRecognizers.OfType<TapGestureRecognizer>())
                        tap.SendTapped(tappable);
                }
            });
        }

        /// <summary>
        /// Types into an entry found by x:Name (else by its text or placeholder): focuses it, sets its Text, then Completed.
        /// </summary>
        public void Type(string sEntry, string sText)
        {
            Begin();
            OnMain(() =>
            {
                var entry = (InputView)Find(sEntry, e => e is InputView);
                entry.Focus();
                entry.Text = sText;
                (entry as Entry)?.SendCompleted();
            });
        }

        /// <summary>
        /// Selects a row (index or text) of the list named, or of the only list shown; or an item of the picker named.
        /// </summary>
        public void Select(string sRow, string sList)
        {
            Begin();
            OnMain(() =>
            {
                var picker = Shown().OfType<Picker>().FirstOrDefault(p => sList != null && p.StyleId == sList);
                if (picker != null)
                {
                    int iItem = picker.Items.IndexOf(sRow);
                    if (iItem < 0 && (!int.TryParse(sRow, out iItem) || iItem >= picker.Items.Count))
                        throw new ArgumentException("No item '" + sRow + "'");
                    picker.SelectedIndex = iItem;
                    return;
                }

                var (list, row, iIndex) = Row(sRow, sList);
                // a finger on a row whose content has a tap gesture fires that tap
                if (list is ListView listView && !(row is View rowView && rowView.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
                    listView.NotifyRowTapped(iIndex);
                else if (list is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None)
                    selectable.SelectedItem = row.BindingContext;
                else
                {
                    var tappable = ScreenText.Walk(row).Select(TappableOf).FirstOrDefault(t => t != null)
                        ?? throw new InvalidOperationException("The row cannot be selected");
                    foreach (var tap in tappable.GestureRecognizers.OfType<TapGestureRecognizer>())
                        tap.SendTapped(tappable);
                }
            });
        }

        /// <summary>
        /// The back button of the phone.
        /// </summary>
        public void Back()
        {
            Begin();
            OnMain(() => activity.OnBackPressed());
        }

        /// <summary>
        /// Answers the open dialog (the last one opened): ok, cancel, a button's text, an action sheet's choice,
        /// the text of a prompt, "login password" for a login dialog.
        /// </summary>
        public void Answer(string sAnswer)
        {
            Begin();
            var dialog = Dialogs().Dialogs.LastOrDefault();
            if (dialog != null)
            {
                AnswerDialog(dialog, sAnswer);
                return;
            }
            var alert = Alerts.Pending.LastOrDefault();
            if (alert == null)
                throw new InvalidOperationException("No dialog is open");
            if (alert.Accept != null && (Is(sAnswer, "ok") || Is(sAnswer, alert.Accept)))
                alert.Answer(true);
            else if (Is(sAnswer, "cancel") || Is(sAnswer, alert.Cancel) || (alert.Accept == null && Is(sAnswer, "ok")))
                alert.Answer(false);
            else
                throw new ArgumentException("'" + sAnswer + "' is not a button of the alert");
        }
        #endregion

        #region Internals
        static void AnswerDialog(OpenDialog dialog, string sAnswer)
        {
            var bCancel = Is(sAnswer, "cancel") || Is(sAnswer, dialog.CancelText);
            switch (dialog.Kind)
            {
                case DialogKind.ActionSheet:
                    if (bCancel)
                        dialog.Cancel();
                    else
                        dialog.Choose(dialog.Choices.FirstOrDefault(c => Is(sAnswer, c)) ?? sAnswer);
                    break;
                case DialogKind.Login:
                    if (bCancel)
                    {
                        dialog.Cancel();
                        break;
                    }
                    var iSpace = sAnswer.IndexOf(' ');
                    dialog.Ok(iSpace < 0 ? sAnswer : sAnswer.Substring(0, iSpace), iSpace < 0 ? string.Empty : sAnswer.Substring(iSpace + 1));
                    break;
                case DialogKind.Prompt:
                    if (bCancel)
                        dialog.Cancel();
                    else if (Is(sAnswer, "ok") || Is(sAnswer, dialog.OkText))
                        dialog.Ok();
                    else
                        dialog.Ok(sAnswer);
                    break;
                default:
                    if (Is(sAnswer, "ok") || Is(sAnswer, dialog.OkText))
                        dialog.Ok();
                    else if (bCancel && dialog.Kind == DialogKind.Confirm)
                        dialog.Cancel();
                    else
                        throw new ArgumentException("'" + sAnswer + "' is not a button of the dialog");
                    break;
            }
        }

        static bool Is(string sAnswer, string sButton)
        {
            return sButton != null && string.Equals(sAnswer.Trim(), sButton.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        static UserDialogsImpl Dialogs()
        {
            return (UserDialogsImpl)UserDialogs.Instance;
        }

        /// <summary>
        /// A new action: the toasts shown from now on are its toasts.
        /// </summary>
        void Begin()
        {
            dtLastAction = DateTime.Now;
        }

        void Key(Keycode code, MetaKeyStates meta)
        {
            OnMain(() => activity.OnKeyUp(code, new KeyEvent(0, 0, KeyEventActions.Up, code, 0, meta, 0, 0, 0)));
        }

        /// <summary>
        /// The key that types the character, and whether Shift is held.
        /// </summary>
        static (Keycode, bool) KeyOf(char c)
        {
            if (c >= 'a' && c <= 'z')
                return (Keycode.A + (c - 'a'), false);
            if (c >= 'A' && c <= 'Z')
                return (Keycode.A + (c - 'A'), true);
            if (c >= '0' && c <= '9')
                return (Keycode.Num0 + (c - '0'), false);
            if (sShiftedDigits.IndexOf(c) >= 0)
                return (Keycode.Num0 + sShiftedDigits.IndexOf(c), true);

            const string sPlain = " ,.`-=[]\\;'/";
            const string sShifted = " <>~_+{}|:\"?";
            Keycode[] codes = { Keycode.Space, Keycode.Comma, Keycode.Period, Keycode.Grave, Keycode.Minus, Keycode.Equals,
                                Keycode.LeftBracket, Keycode.RightBracket, Keycode.Backslash, Keycode.Semicolon, Keycode.Apostrophe, Keycode.Slash };
            if (sPlain.IndexOf(c) >= 0)
                return (codes[sPlain.IndexOf(c)], false);
            if (sShifted.IndexOf(c) >= 0)
                return (codes[sShifted.IndexOf(c)], true);
            throw new ArgumentException("No key types '" + c + "'");
        }

        /// <summary>
        /// Runs the work on the main thread and waits for it (the user waits for a busy phone, not for ever).
        /// </summary>
        static void OnMain(Action action)
        {
            var task = MainThread.InvokeAsync(() =>
            {
                action();
                return Task.CompletedTask;
            });
            if (Task.WhenAny(task, Task.Delay(iMainThreadTimeoutMs)).GetAwaiter().GetResult() != task)
                throw new TimeoutException("The app's main thread does not respond");
            task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Reads on the main thread; when it is blocked (an app waiting on a dialog), reads from here.
        /// </summary>
        static T Read<T>(Func<T> read)
        {
            if (MainThread.IsMainThread)
                return read();
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            MainThread.Post(() =>
            {
                try
                {
                    tcs.SetResult(read());
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task.Wait(2000) ? tcs.Task.GetAwaiter().GetResult() : read();
        }

        /// <summary>
        /// The visible page, with a ZXing page pushed modally over it.
        /// </summary>
        static IEnumerable<Page> Screen_VisiblePages()
        {
            var page = Xamarin.Forms.Internals.Screen.VisiblePage;
            if (page != null)
                yield return page;
        }

        /// <summary>
        /// The visible elements of the open popup, then of the page (its title bar too).
        /// </summary>
        static IEnumerable<Element> Shown()
        {
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
                foreach (var e in ScreenText.Walk(popup))
                    yield return e;
            var page = Xamarin.Forms.Internals.Screen.VisiblePage;
            if (page == null)
                yield break;
            var titleView = NavigationPage.GetTitleView(page);
            if (titleView != null)
                foreach (var e in ScreenText.Walk(titleView))
                    yield return e;
            foreach (var e in ScreenText.Walk(page))
                yield return e;
        }

        /// <summary>
        /// The row (index or text) of the list named, or of the only list shown: its list, the row and its index.
        /// </summary>
        static (Element, Element, int) Row(string sRow, string sList)
        {
            var lstLists = Shown().Where(e => e is ListView || e is ItemsView).ToList();
            if (sList != null)
                lstLists = lstLists.Where(e => e.StyleId == sList).ToList();
            if (lstLists.Count != 1)
                throw new ArgumentException(lstLists.Count == 0 ? "No list shown" : "Several lists shown: name one");

            var rows = ScreenText.Rows(lstLists[0]);
            int iIndex;
            if (!int.TryParse(sRow, out iIndex) || iIndex >= rows.Count)
            {
                iIndex = rows.FindIndex(r => ScreenText.RowText(r) == sRow);
                if (iIndex < 0)
                    iIndex = rows.FindIndex(r => ScreenText.RowText(r).Contains(sRow, StringComparison.OrdinalIgnoreCase));
            }
            if (iIndex < 0 || iIndex >= rows.Count)
                throw new ArgumentException("No row '" + sRow + "'");
            return (lstLists[0], rows[iIndex], iIndex);
        }

        /// <summary>
        /// The shown element fitting the kind, by x:Name, else by its text (exact, then part of it).
        /// </summary>
        static Element Find(string sTarget, Func<Element, bool> fits, IEnumerable<Element> scope = null)
        {
            var lstShown = (scope ?? Shown()).Where(fits).ToList();
            var element = lstShown.FirstOrDefault(e => e.StyleId == sTarget)
                ?? lstShown.FirstOrDefault(e => ScreenText.TextOf(e) == sTarget)
                ?? lstShown.FirstOrDefault(e => ScreenText.TextOf(e)?.Contains(sTarget, StringComparison.OrdinalIgnoreCase) == true)
                ?? lstShown.FirstOrDefault(e => e is InputView input && input.Placeholder?.Contains(sTarget, StringComparison.OrdinalIgnoreCase) == true)
                ?? lstShown.FirstOrDefault(e => e is CheckBox && (Shown().SkipWhile(s => s != e).Skip(1).FirstOrDefault(s => s is Label) as Label)?.Text == sTarget)
                ?? lstShown.FirstOrDefault(e => ScreenText.ImageOf(e) == sTarget);
            if (element == null)
                throw new ArgumentException("Nothing shown is '" + sTarget + "'");
            if (element is VisualElement visual && !visual.IsEnabled)
                throw new InvalidOperationException("'" + sTarget + "' is disabled");
            return element;
        }

        /// <summary>
        /// The element itself or its nearest parent that has a tap gesture, or null.
        /// </summary>
        static View TappableOf(Element element)
        {
            for (var e = element; e != null && !(e is Page); e = e.Parent)
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    return view;
            return null;
        }
        #endregion
    }
}
