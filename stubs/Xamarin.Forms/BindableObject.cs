// Stand-in for Xamarin.Forms (not available here): bindable objects and properties, and the binding engine
// (paths, Source, modes, INotifyPropertyChanged, two-way write-back, BindingContext inheritance).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    #region Delegates and enums

    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
    public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
    public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
    public delegate object CoerceValueDelegate(BindableObject bindable, object value);
    public delegate object CreateDefaultValueDelegate(BindableObject bindable);

    public enum BindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneWayToSource,
        OneTime
    }

    #endregion

    /// <summary>
    /// A property that can be bound: name, type, default value and change callbacks.
    /// </summary>
    public sealed class BindableProperty
    {
        #region Properties

        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public Type DeclaringType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }

        internal ValidateValueDelegate ValidateValue;
        internal BindingPropertyChangedDelegate PropertyChanged;
        internal BindingPropertyChangingDelegate PropertyChanging;
        internal CoerceValueDelegate CoerceValue;
        internal CreateDefaultValueDelegate DefaultValueCreator;

        #endregion

        #region Create

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
                                              BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
                                              BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
                                              CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            if (defaultValue == null && returnType.IsValueType)
            {
                defaultValue = Activator.CreateInstance(returnType);
            }
            else if (defaultValue != null && !returnType.IsInstanceOfType(defaultValue))
            {
                // Where the default value's type does not match the return type, this stub
                // converts it, unlike Xamarin.Forms, which throws an ArgumentException. A null
                // propertyName is also accepted here, while Xamarin.Forms throws
                // ArgumentNullException.
                defaultValue = Internals.TypeConversion.ConvertTo(defaultValue, returnType);
            }

            return new BindableProperty
            {
                PropertyName = propertyName,
                ReturnType = returnType,
                DeclaringType = declaringType,
                DefaultValue = defaultValue,
                DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode,
                ValidateValue = validateValue,
                PropertyChanged = propertyChanged,
                PropertyChanging = propertyChanging,
                CoerceValue = coerceValue,
                DefaultValueCreator = defaultValueCreator
            };
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
                                                      BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
                                                      BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
                                                      CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            return Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                          propertyChanged, propertyChanging, coerceValue, defaultValueCreator);
        }

        #endregion

        public override string ToString()
        {
            return DeclaringType.Name + "." + PropertyName;
        }
    }

    /// <summary>
    /// An object whose bindable properties hold values, bindings and a BindingContext.
    /// </summary>
    public abstract class BindableObject : INotifyPropertyChanged
    {
        #region Fields

        public static readonly BindableProperty BindingContextProperty =
            BindableProperty.Create("BindingContext", typeof(object), typeof(BindableObject), null);

        private readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();
        private readonly Dictionary<BindableProperty, BindingExpression> _bindings = new Dictionary<BindableProperty, BindingExpression>();
        private bool _isContextInherited = true;
        internal readonly List<BindableObject> ContextChildren = new List<BindableObject>();

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        #endregion

        #region BindingContext

        public object BindingContext
        {
            get { return GetValue(BindingContextProperty); }
            set { SetValue(BindingContextProperty, value); }
        }

        /// <summary>
        /// Gives a child the context of its parent unless the child has its own.
        /// </summary>
        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (bindable._isContextInherited)
            {
                bindable.SetValueCore(BindingContextProperty, value, true, false);
            }
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
        }

        private void BindingContextHasChanged()
        {
            foreach (var binding in _bindings.Values.ToList())
            {
                binding.Apply();
            }
            OnBindingContextChanged();
            foreach (var child in ContextChildren.ToList())
            {
                SetInheritedBindingContext(child, BindingContext);
            }
        }

        /// <summary>
        /// Adds a child that inherits this object's BindingContext (elements, behaviors).
        /// </summary>
        internal void AddContextChild(BindableObject child)
        {
            if (!ContextChildren.Contains(child))
            {
                ContextChildren.Add(child);
            }
            SetInheritedBindingContext(child, BindingContext);
        }

        internal void RemoveContextChild(BindableObject child)
        {
            ContextChildren.Remove(child);
        }

        #endregion

        #region Values

        public object GetValue(BindableProperty property)
        {
            object value;
            if (_values.TryGetValue(property, out value))
            {
                return value;
            }
            if (property.DefaultValueCreator != null)
            {
                value = property.DefaultValueCreator(this);
                _values[property] = value;
                return value;
            }
            return property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            BindingExpression binding;
            if (_bindings.TryGetValue(property, out binding) && !binding.WritesToSource)
            {
                RemoveBinding(property);
            }
            if (property == BindingContextProperty)
            {
                _isContextInherited = false;
            }
            SetValueCore(property, value, false, false);
        }

        internal void SetValueCore(BindableProperty property, object value, bool isInherited, bool fromBinding)
        {
            if (value != null && !property.ReturnType.IsInstanceOfType(value))
            {
                value = Internals.TypeConversion.ConvertTo(value, property.ReturnType);
            }
            if (value == null && property.ReturnType.IsValueType)
            {
                value = property.DefaultValue;
            }
            if (property.ValidateValue != null && !property.ValidateValue(this, value))
            {
                throw new ArgumentException("Value is an invalid value for " + property.PropertyName, "value");
            }
            if (property.CoerceValue != null)
            {
                value = property.CoerceValue(this, value);
            }

            object oldValue = GetValue(property);
            bool bSame = Equals(oldValue, value) && (_values.ContainsKey(property) || property.DefaultValueCreator == null);
            if (bSame)
            {
                _values[property] = value;
                return;
            }

            property.PropertyChanging?.Invoke(this, oldValue, value);
            OnPropertyChanging(property.PropertyName);
            _values[property] = value;
            if (property == BindingContextProperty)
            {
                if (isInherited == false)
                {
                    _isContextInherited = false;
                }
                BindingContextHasChanged();
            }
            // As Xamarin.Forms: a two-way binding updates its source before the change is notified
            BindingExpression binding;
            if (!fromBinding && _bindings.TryGetValue(property, out binding))
            {
                binding.WriteBack(value);
            }

            OnPropertyChanged(property.PropertyName);
            property.PropertyChanged?.Invoke(this, oldValue, value);
        }

        #endregion

        #region Bindings

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            RemoveBinding(targetProperty);
            // Only Binding is handled: any other BindingBase, such as a TemplateBinding or
            // MultiBinding, throws InvalidCastException at this cast. Xamarin.Forms applies those
            // types.
            var expression = new BindingExpression(this, targetProperty, (Binding)binding);
            _bindings[targetProperty] = expression;
            expression.Apply();
        }

        public void RemoveBinding(BindableProperty property)
        {
            BindingExpression binding;
            if (_bindings.TryGetValue(property, out binding))
            {
                binding.Unsubscribe();
                _bindings.Remove(property);
            }
        }

        /// <summary>
        /// The binding set on a property, or null.
        /// </summary>
        internal Binding GetBinding(BindableProperty property)
        {
            BindingExpression binding;
            return _bindings.TryGetValue(property, out binding) ? binding.Binding : null;
        }

        #endregion

        #region Notification

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Extension methods of bindable objects.
    /// </summary>
    public static class BindableObjectExtensions
    {
        /// <summary>
        /// Unlike Xamarin.Forms, this overload has no converter or stringFormat parameters, so only
        /// the path and mode reach the Binding.
        /// </summary>
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default)
        {
            self.SetBinding(targetProperty, new Binding(path, mode));
        }
    }

    #region Bindings

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
    }

    /// <summary>
    /// A binding: a path read on a source (the BindingContext unless Source is set).
    /// </summary>
    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";

        public Binding()
        {
        }

        /// <summary>
        /// The third parameter here is the source. In Xamarin.Forms this constructor takes
        /// converter, converterParameter and stringFormat before source. This stub also has no
        /// Converter, StringFormat, FallbackValue or TargetNullValue, so bound values reach the
        /// target unchanged or through type conversion alone.
        /// </summary>
        public Binding(string path, BindingMode mode = BindingMode.Default, object source = null)
        {
            Path = path;
            Mode = mode;
            Source = source;
        }

        public string Path { get; set; }
        public object Source { get; set; }

        /// <summary>
        /// Reads the path on an object (the same way a target reads it), or null when a part is missing.
        /// </summary>
        internal object Evaluate(object source)
        {
            object current = source;
            foreach (var part in BindingExpression.SplitPath(Path))
            {
                if (current == null)
                {
                    return null;
                }
                var property = BindingExpression.FindProperty(current.GetType(), part);
                if (property == null)
                {
                    return null;
                }
                current = property.GetValue(current);
            }
            return current;
        }
    }

    /// <summary>
    /// A live binding on one target property: follows the source path through INotifyPropertyChanged,
    /// re-subscribing along dotted paths, and writes back for two-way modes.
    /// </summary>
    internal sealed class BindingExpression
    {
        #region Fields

        private readonly BindableObject _target;
        private readonly BindableProperty _property;
        private readonly List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>> _subscriptions =
            new List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>>();
        private readonly string[] _parts;
        private object _leafOwner;
        private PropertyInfo _leafProperty;
        private bool _applying;

        #endregion

        public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
        {
            _target = target;
            _property = property;
            Binding = binding;
            _parts = SplitPath(binding.Path);
            Mode = binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;
        }

        #region Properties

        public Binding Binding { get; private set; }
        public BindingMode Mode { get; private set; }
        public bool WritesToSource { get { return Mode == BindingMode.TwoWay || Mode == BindingMode.OneWayToSource; } }

        #endregion

        #region Methods

        internal static string[] SplitPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || path.Trim() == Binding.SelfPath)
            {
                return new string[0];
            }
            // Paths are split on dots only, and indexed properties are skipped in FindProperty. A
            // part such as "Items[0]" is therefore looked up as a property of that literal name
            // and does not resolve, while Xamarin.Forms supports indexer paths.
            return path.Split('.').Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();
        }

        internal static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    return property;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the path from the source, subscribes to each level, and sets the target (source to target modes).
        /// </summary>
        public void Apply()
        {
            Unsubscribe();
            object current = Binding.Source ?? _target.BindingContext;
            bool bResolved = Binding.Source != null || _target.BindingContext != null;
            _leafOwner = null;
            _leafProperty = null;
            for (int i = 0; i < _parts.Length && current != null; i++)
            {
                Subscribe(current, _parts[i]);
                var property = FindProperty(current.GetType(), _parts[i]);
                if (property == null)
                {
                    current = null;
                    bResolved = false;
                    break;
                }
                if (i == _parts.Length - 1)
                {
                    _leafOwner = current;
                    _leafProperty = property;
                }
                current = property.GetValue(current);
            }
            if (_parts.Length > 0 && _leafProperty == null)
            {
                bResolved = false;
            }

            if (Mode == BindingMode.OneWayToSource)
            {
                if (bResolved)
                {
                    WriteBack(_target.GetValue(_property));
                }
                return;
            }

            object value = bResolved ? current : _property.DefaultValue;
            if (!Internals.TypeConversion.TryConvert(value, _property.ReturnType, out value))
            {
                Console.Error.WriteLine("Binding: '" + current + "' can not be converted to type '" + _property.ReturnType + "' (" + Binding.Path + ")");
                return;
            }
            _applying = true;
            try
            {
                _target.SetValueCore(_property, value, false, true);
            }
            finally
            {
                _applying = false;
            }
        }

        private void Subscribe(object owner, string part)
        {
            var notifier = owner as INotifyPropertyChanged;
            if (notifier == null || Mode == BindingMode.OneTime)
            {
                return;
            }
            PropertyChangedEventHandler handler = (s, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == part)
                {
                    Apply();
                }
            };
            notifier.PropertyChanged += handler;
            _subscriptions.Add(new KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>(notifier, handler));
        }

        public void Unsubscribe()
        {
            foreach (var subscription in _subscriptions)
            {
                subscription.Key.PropertyChanged -= subscription.Value;
            }
            _subscriptions.Clear();
        }

        /// <summary>
        /// Writes a target value to the source property (two-way and one-way-to-source modes).
        /// </summary>
        public void WriteBack(object value)
        {
            if (_applying || !WritesToSource || _leafProperty == null || !_leafProperty.CanWrite || _leafProperty.SetMethod == null || !_leafProperty.SetMethod.IsPublic)
            {
                return;
            }
            object converted = value;
            if (converted != null && !_leafProperty.PropertyType.IsInstanceOfType(converted))
            {
                converted = Internals.TypeConversion.ConvertTo(converted, _leafProperty.PropertyType);
            }
            if (converted == null && _leafProperty.PropertyType.IsValueType)
            {
                return;
            }
            if (!Equals(_leafProperty.GetValue(_leafOwner), converted))
            {
                _leafProperty.SetValue(_leafOwner, converted);
            }
        }

        #endregion
    }

    #endregion
}
