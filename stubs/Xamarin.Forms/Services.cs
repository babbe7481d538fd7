// Stand-in for Xamarin.Forms (not available here): Command and Command<T>, MessagingCenter, DependencyService
// (with the [assembly: Dependency] attributes read when the platform initialises Forms) and Device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace Xamarin.Forms
{
    #region Commands

    /// <summary>
    /// An ICommand made of an execute action and an optional can-execute function.
    /// </summary>
    public class Command : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public Command(Action<object> execute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
            _execute = execute;
        }

        public Command(Action execute) : this(o => execute())
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
        }

        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute)
        {
            _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute())
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
            if (canExecute == null)
            {
                throw new ArgumentNullException(nameof(canExecute));
            }
        }

        /// <summary>
        /// Never raised: nothing in the app changes a command's can-execute state (no ChangeCanExecute).
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers are dropped here, unlike Xamarin.Forms, which keeps them and raises
            // CanExecuteChanged from ChangeCanExecute.
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }

    /// <summary>
    /// A command whose parameter is a T (a parameter of another type is ignored, as in Xamarin.Forms).
    /// </summary>
    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => { if (IsValidParameter(o)) execute((T)o); })
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
        }

        public Command(Action<T> execute, Func<T, bool> canExecute)
            : base(o => { if (IsValidParameter(o)) execute((T)o); }, o => IsValidParameter(o) && canExecute((T)o))
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
            if (canExecute == null)
            {
                throw new ArgumentNullException(nameof(canExecute));
            }
        }

        private static bool IsValidParameter(object o)
        {
            if (o != null)
            {
                return o is T;
            }
            var t = typeof(T);
            return !t.IsValueType || Nullable.GetUnderlyingType(t) != null;
        }
    }

    #endregion

    #region MessagingCenter

    /// <summary>
    /// Messages by sender type and message name; Send calls the subscribers at once on the sending thread.
    /// </summary>
    public static class MessagingCenter
    {
        private sealed class Subscription
        {
            /// <summary>
            /// The subscriber and the callback are held by strong references, so a subscriber stays
            /// alive until it unsubscribes; Xamarin.Forms holds them through weak references and
            /// lets a collected subscriber drop out.
            /// </summary>
            public object Subscriber;
            public object Source;
            public Action<object, object> Callback;
        }

        private static readonly Dictionary<Tuple<string, Type, Type>, List<Subscription>> s_subscriptions =
            new Dictionary<Tuple<string, Type, Type>, List<Subscription>>();

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        {
            // A null callback is not checked here and only fails when a message is sent, while
            // Xamarin.Forms throws ArgumentNullException at Subscribe.
            Add(subscriber, message, typeof(TSender), null, source, (s, a) => callback((TSender)s));
        }

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        {
            Add(subscriber, message, typeof(TSender), typeof(TArgs), source, (s, a) => callback((TSender)s, (TArgs)a));
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            Raise(message, typeof(TSender), null, sender, null);
        }

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            Raise(message, typeof(TSender), typeof(TArgs), sender, args);
        }

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
        {
            Remove(subscriber, message, typeof(TSender), null);
        }

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
        {
            Remove(subscriber, message, typeof(TSender), typeof(TArgs));
        }

        private static void Add(object subscriber, string message, Type senderType, Type argType, object source, Action<object, object> callback)
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException(nameof(subscriber));
            }
            var key = Tuple.Create(message, senderType, argType);
            lock (s_subscriptions)
            {
                List<Subscription> list;
                if (!s_subscriptions.TryGetValue(key, out list))
                {
                    list = new List<Subscription>();
                    s_subscriptions[key] = list;
                }
                list.Add(new Subscription { Subscriber = subscriber, Source = source, Callback = callback });
            }
        }

        private static void Raise(string message, Type senderType, Type argType, object sender, object args)
        {
            if (sender == null)
            {
                throw new ArgumentNullException(nameof(sender));
            }
            List<Subscription> list;
            lock (s_subscriptions)
            {
                if (!s_subscriptions.TryGetValue(Tuple.Create(message, senderType, argType), out list))
                {
                    return;
                }
                list = list.ToList();
            }
            foreach (var subscription in list)
            {
                if (subscription.Source == null || subscription.Source == sender)
                {
                    subscription.Callback(sender, args);
                }
            }
        }

        private static void Remove(object subscriber, string message, Type senderType, Type argType)
        {
            lock (s_subscriptions)
            {
                List<Subscription> list;
                if (s_subscriptions.TryGetValue(Tuple.Create(message, senderType, argType), out list))
                {
                    list.RemoveAll(s => s.Subscriber == subscriber);
                }
            }
        }
    }

    #endregion

    #region DependencyService

    public enum DependencyFetchTarget
    {
        GlobalInstance,
        NewInstance
    }

    /// <summary>
    /// [assembly: Dependency(typeof(X))]: X implements a service that DependencyService.Get finds.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType)
        {
            Implementor = implementorType;
        }

        internal Type Implementor { get; private set; }
    }

    /// <summary>
    /// Service implementations registered by type, fetched by the interface they implement.
    /// </summary>
    public static class DependencyService
    {
        private static readonly List<Type> s_implementors = new List<Type>();
        private static readonly Dictionary<Type, Type> s_mapped = new Dictionary<Type, Type>();
        private static readonly Dictionary<Type, object> s_globalInstances = new Dictionary<Type, object>();

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            Type implementor;
            lock (s_implementors)
            {
                if (!s_mapped.TryGetValue(typeof(T), out implementor))
                {
                    implementor = s_implementors.FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
                }
                if (implementor == null)
                {
                    return null;
                }
                if (fetchTarget == DependencyFetchTarget.NewInstance)
                {
                    return (T)Activator.CreateInstance(implementor);
                }
                object instance;
                if (!s_globalInstances.TryGetValue(implementor, out instance))
                {
                    instance = Activator.CreateInstance(implementor);
                    s_globalInstances[implementor] = instance;
                }
                return (T)instance;
            }
        }

        public static void Register<T>() where T : class
        {
            lock (s_implementors)
            {
                if (!s_implementors.Contains(typeof(T)))
                {
                    s_implementors.Add(typeof(T));
                }
            }
        }

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (s_implementors)
            {
                s_mapped[typeof(T)] = typeof(TImpl);
            }
        }

        /// <summary>
        /// Registers the implementors named by the [assembly: Dependency] attributes of these assemblies
        /// (what Forms.Init does on the platform).
        /// </summary>
        public static void Initialize(params Assembly[] assemblies)
        {
            lock (s_implementors)
            {
                foreach (var assembly in assemblies)
                {
                    foreach (var attribute in assembly.GetCustomAttributes<DependencyAttribute>())
                    {
                        if (!s_implementors.Contains(attribute.Implementor))
                        {
                            s_implementors.Add(attribute.Implementor);
                        }
                    }
                }
            }
        }
    }

    #endregion

    #region Device

    /// <summary>
    /// The device: its platform (Android) and its main thread.
    /// </summary>
    public static class Device
    {
        public const string Android = "Android";

        /// <summary>
        /// Fixed at Android in this stub, whereas Xamarin.Forms reports the platform the app
        /// actually runs on.
        /// </summary>
        public static string RuntimePlatform { get { return Android; } }

        /// <summary>
        /// Queues the action on the main thread (it runs later, even when called from the main thread).
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            Internals.MainThread.Post(action);
        }

        /// <summary>
        /// The text size of a named size, in Android's scaled points.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Medium:
                    return 17;
                default:
                    return 14;
            }
        }
    }

    #endregion
}
