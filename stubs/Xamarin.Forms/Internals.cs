// Stand-in for Xamarin.Forms (not available here): the hooks through which the platform (the Android
// stand-in, the console device, the tests) runs and drives the application. Nothing here is called by the
// project itself.
//
//   MainThread  - the phone's main (UI) thread: a dedicated thread with a SynchronizationContext installed,
//                 so that `await` in handlers resumes on it. Device.BeginInvokeOnMainThread posts to it.
//       void Start()                         starts the thread (idempotent; Post starts it when needed)
//       bool IsMainThread                    true on the main thread
//       void Post(Action)                    queues work
//       void Invoke(Action) / T Invoke<T>(Func<T>)   runs work there and waits for it (rethrows its exception)
//       Task InvokeAsync(Func<Task>)         runs async work there; the task ends when that work ends
//       bool WaitIdle(TimeSpan timeout)      waits until the queue is empty and nothing runs (false on timeout)
//       event EventHandler<Exception> UnhandledException   an exception escaped work on the main thread
//                                            (also written to stderr when nobody listens)
//   Alerts      - Page.DisplayAlert dialogs waiting for the user's answer.
//       IReadOnlyList<AlertRequest> Pending  the open alerts, oldest first
//       event EventHandler<AlertRequest> Opened
//       AlertRequest: Page, Title, Message, Accept (null for a one-button alert), Cancel,
//                     void Answer(bool accept) closes it and resumes the awaiting code
//   Screen      - what is shown and the hardware back button.
//       Page TopPage                         the last modal page, else Application.Current.MainPage
//       Page VisiblePage                     TopPage, followed through NavigationPage.CurrentPage
//       bool SendBackButtonPressed()         offers the back button to TopPage (a NavigationPage passes it to
//                                            its current page, then pops); false: nobody handled it
// Elsewhere, for the platform: Application.SendStart/SendSleep/SendResume, Page.SendAppearing/SendDisappearing,
// Button/ImageButton.SendClicked, Entry.SendCompleted, TapGestureRecognizer.SendTapped(view),
// ListView.NotifyRowTapped(index), ItemsView/ListView.TemplatedItems (the rows), CollectionView.SelectedItem,
// Picker.SelectedIndex, CheckBox.IsChecked, Entry.Text (two-way), ScrollView.SendScrollFinished,
// VisualElement.Focus/Unfocus, DependencyService.Initialize(assemblies). Element.StyleId holds the x:Name.
// Call MainThread.WaitIdle/Invoke from another thread than the main one.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Internals
{
    #region Main thread

    /// <summary>
    /// The main thread loop of the phone.
    /// </summary>
    public static class MainThread
    {
        #region Fields

        private static readonly BlockingCollection<Action> s_queue = new BlockingCollection<Action>();
        private static readonly object s_lock = new object();
        private static Thread s_thread;
        private static int s_pending;

        #endregion

        public static event EventHandler<Exception> UnhandledException;

        public static bool IsMainThread
        {
            get { return s_thread != null && Thread.CurrentThread == s_thread; }
        }

        #region Methods

        public static void Start()
        {
            lock (s_lock)
            {
                if (s_thread != null)
                {
                    return;
                }
                s_thread = new Thread(Loop) { Name = "main", IsBackground = true };
                s_thread.Start();
            }
        }

        public static void Post(Action action)
        {
            Start();
            lock (s_lock)
            {
                s_pending++;
            }
            s_queue.Add(action);
        }

        public static void Invoke(Action action)
        {
            Invoke<object>(() =>
            {
                action();
                return null;
            });
        }

        public static T Invoke<T>(Func<T> func)
        {
            if (IsMainThread)
            {
                return func();
            }
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    tcs.SetResult(func());
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task.GetAwaiter().GetResult();
        }

        public static Task InvokeAsync(Func<Task> func)
        {
            var tcs = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async () =>
            {
                try
                {
                    await func();
                    tcs.SetResult(null);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }

        public static bool WaitIdle(TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            lock (s_lock)
            {
                while (s_pending > 0)
                {
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                    {
                        return false;
                    }
                    Monitor.Wait(s_lock, left);
                }
                return true;
            }
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadSynchronizationContext());
            foreach (var action in s_queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Report(ex);
                }
                finally
                {
                    lock (s_lock)
                    {
                        s_pending--;
                        Monitor.PulseAll(s_lock);
                    }
                }
            }
        }

        internal static void Report(Exception ex)
        {
            var handler = UnhandledException;
            if (handler != null)
            {
                handler(null, ex);
            }
            else
            {
                Console.Error.WriteLine("Unhandled exception on the main thread: " + ex);
            }
        }

        #endregion

        /// <summary>
        /// Continuations of `await` on the main thread are queued back to it.
        /// </summary>
        private sealed class MainThreadSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                MainThread.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                MainThread.Invoke(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }

    #endregion

    #region Alerts

    /// <summary>
    /// An alert shown by Page.DisplayAlert, waiting for the user's answer.
    /// </summary>
    public sealed class AlertRequest
    {
        private readonly TaskCompletionSource<bool> _answer = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal AlertRequest(Page page, string title, string message, string accept, string cancel)
        {
            Page = page;
            Title = title;
            Message = message;
            Accept = accept;
            Cancel = cancel;
        }

        public Page Page { get; private set; }
        public string Title { get; private set; }
        public string Message { get; private set; }
        public string Accept { get; private set; }
        public string Cancel { get; private set; }

        internal Task<bool> Task { get { return _answer.Task; } }

        /// <summary>
        /// Closes the alert with the user's choice (true: Accept, false: Cancel).
        /// </summary>
        public void Answer(bool accept)
        {
            Alerts.Close(this);
            _answer.TrySetResult(accept);
        }
    }

    public static class Alerts
    {
        private static readonly List<AlertRequest> s_pending = new List<AlertRequest>();

        public static event EventHandler<AlertRequest> Opened;

        public static IReadOnlyList<AlertRequest> Pending
        {
            get
            {
                lock (s_pending)
                {
                    return s_pending.ToList();
                }
            }
        }

        internal static Task<bool> Open(Page page, string title, string message, string accept, string cancel)
        {
            var request = new AlertRequest(page, title, message, accept, cancel);
            lock (s_pending)
            {
                s_pending.Add(request);
            }
            Opened?.Invoke(null, request);
            return request.Task;
        }

        internal static void Close(AlertRequest request)
        {
            lock (s_pending)
            {
                s_pending.Remove(request);
            }
        }
    }

    #endregion

    #region Screen

    public static class Screen
    {
        public static Page TopPage
        {
            get { return Application.Current?.TopPage; }
        }

        public static Page VisiblePage
        {
            get
            {
                var page = TopPage;
                while (page is NavigationPage && ((NavigationPage)page).CurrentPage != null)
                {
                    page = ((NavigationPage)page).CurrentPage;
                }
                return page;
            }
        }

        public static bool SendBackButtonPressed()
        {
            var page = TopPage;
            return page != null && page.SendBackButtonPressed();
        }
    }

    #endregion

    #region Focus, name scopes, conversions

    /// <summary>
    /// The one element that has the focus.
    /// </summary>
    internal static class FocusTracker
    {
        private static VisualElement s_focused;

        public static void Focus(VisualElement element)
        {
            var previous = s_focused;
            s_focused = element;
            if (previous != null && previous != element)
            {
                previous.SetFocused(false);
            }
            element.SetFocused(true);
        }

        public static void Unfocus(VisualElement element)
        {
            if (s_focused == element)
            {
                s_focused = null;
            }
            element.SetFocused(false);
        }
    }

    /// <summary>
    /// The x:Name scope of a XAML root or of one DataTemplate instance (which can see its outer scope).
    /// </summary>
    internal sealed class NameScope
    {
        private readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        public NameScope(NameScope parent)
        {
            Parent = parent;
        }

        public NameScope Parent { get; private set; }

        public void Register(string name, object value)
        {
            if (_names.ContainsKey(name))
            {
                throw new ArgumentException("An element with the name \"" + name + "\" already exists in this NameScope");
            }
            _names[name] = value;
        }

        public object FindByName(string name)
        {
            object value;
            return _names.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// The name in this scope or in the outer ones (x:Reference).
        /// </summary>
        public object Resolve(string name)
        {
            for (var scope = this; scope != null; scope = scope.Parent)
            {
                object value = scope.FindByName(name);
                if (value != null)
                {
                    return value;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Conversions of XAML texts and bound values to a property's type.
    /// </summary>
    internal static class TypeConversion
    {
        public static object ConvertTo(object value, Type target)
        {
            object result;
            if (!TryConvert(value, target, out result))
            {
                throw new InvalidCastException("Cannot convert \"" + value + "\" (" + value.GetType().Name + ") to " + target.Name);
            }
            return result;
        }

        public static bool TryConvert(object value, Type target, out object result)
        {
            result = value;
            if (value == null || target.IsInstanceOfType(value))
            {
                return true;
            }
            var underlying = Nullable.GetUnderlyingType(target);
            if (underlying != null)
            {
                return TryConvert(value, underlying, out result);
            }
            var text = value as string;
            if (text != null && TryFromString(text.Trim(), target, out result))
            {
                return true;
            }
            var implicitOperator = FindImplicit(target, value.GetType(), target) ?? FindImplicit(value.GetType(), value.GetType(), target);
            if (implicitOperator != null)
            {
                result = implicitOperator.Invoke(null, new[] { value });
                return true;
            }
            if (target == typeof(string))
            {
                result = value.ToString();
                return true;
            }
            try
            {
                if (target.IsEnum && value is IConvertible)
                {
                    result = Enum.ToObject(target, value);
                    return true;
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                {
                    result = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
            }
            result = null;
            return false;
        }

        private static MethodInfo FindImplicit(Type owner, Type from, Type to)
        {
            return owner.GetMethods(BindingFlags.Public | BindingFlags.Static)
                        .FirstOrDefault(m => m.Name == "op_Implicit" && to.IsAssignableFrom(m.ReturnType)
                                             && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));
        }

        private static double ParseDouble(string s)
        {
            return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static bool TryFromString(string s, Type target, out object result)
        {
            result = null;
            double number;
            if (target == typeof(bool))
            {
                result = bool.Parse(s);
            }
            else if (target == typeof(double) && !double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                NamedSize size;
                if (!Enum.TryParse(s, true, out size))
                {
                    return false;
                }
                result = Device.GetNamedSize(size, typeof(Label));
            }
            else if (target.IsPrimitive || target == typeof(decimal))
            {
                result = Convert.ChangeType(s, target, CultureInfo.InvariantCulture);
            }
            else if (target.IsEnum)
            {
                result = Enum.Parse(target, s.Replace('|', ','), true);
            }
            else if (target == typeof(Color))
            {
                var field = typeof(Color).GetField(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                result = field != null ? field.GetValue(null) : Color.FromHex(s);
            }
            else if (target == typeof(Thickness))
            {
                var parts = s.Split(',').Select(ParseDouble).ToArray();
                result = parts.Length == 1 ? new Thickness(parts[0])
                       : parts.Length == 2 ? new Thickness(parts[0], parts[1])
                       : new Thickness(parts[0], parts[1], parts[2], parts[3]);
            }
            else if (target == typeof(GridLength))
            {
                if (string.Equals(s, "Auto", StringComparison.OrdinalIgnoreCase))
                {
                    result = GridLength.Auto;
                }
                else if (s.EndsWith("*"))
                {
                    result = new GridLength(s.Length == 1 ? 1 : ParseDouble(s.TrimEnd('*')), GridUnitType.Star);
                }
                else
                {
                    result = new GridLength(ParseDouble(s));
                }
            }
            else if (target == typeof(LayoutOptions))
            {
                var field = typeof(LayoutOptions).GetField(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                if (field == null)
                {
                    return false;
                }
                result = field.GetValue(null);
            }
            else if (target == typeof(FlexBasis))
            {
                if (string.Equals(s, "Auto", StringComparison.OrdinalIgnoreCase))
                {
                    result = FlexBasis.Auto;
                }
                else if (s.EndsWith("%"))
                {
                    result = new FlexBasis((float)(ParseDouble(s.TrimEnd('%')) / 100), true);
                }
                else
                {
                    result = new FlexBasis((float)ParseDouble(s));
                }
            }
            else if (target == typeof(Rectangle))
            {
                var parts = s.Split(',').Select(ParseDouble).ToArray();
                result = new Rectangle(parts[0], parts[1], parts[2], parts[3]);
            }
            else if (target == typeof(Keyboard))
            {
                var property = typeof(Keyboard).GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                if (property == null)
                {
                    return false;
                }
                result = property.GetValue(null);
            }
            else if (target == typeof(ImageSource) || target == typeof(FileImageSource))
            {
                result = new FileImageSource { File = s };
            }
            else if (target.IsAssignableFrom(typeof(List<string>)))
            {
                result = s.Split(',').Select(p => p.Trim()).ToList();
            }
            else
            {
                return false;
            }
            return true;
        }
    }

    #endregion
}
