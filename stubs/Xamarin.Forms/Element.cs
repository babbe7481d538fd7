// Stand-in for Xamarin.Forms (not available here): the element tree (Element, name scopes and FindByName,
// VisualElement, View), behaviors, effects and gesture recognizers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    #region Element

    /// <summary>
    /// A node of the element tree: parent, logical children (which inherit the BindingContext), name scope.
    /// </summary>
    public abstract class Element : BindableObject
    {
        #region Fields

        private Element _parent;
        internal Internals.NameScope NameScope;

        #endregion

        #region Properties

        public Element Parent
        {
            get { return _parent; }
            set
            {
                if (_parent == value)
                {
                    return;
                }
                _parent?.RemoveContextChild(this);
                _parent = value;
                _parent?.AddContextChild(this);
                OnPropertyChanged("Parent");
            }
        }

        /// <summary>
        /// The children of the element in the logical tree (content, layout children, gesture recognizers...).
        /// </summary>
        public IReadOnlyList<Element> LogicalChildren
        {
            get { return ContextChildren.OfType<Element>().ToList(); }
        }

        public string StyleId { get; set; }

        /// <summary>
        /// In this stub Effects is a plain list, so adding an effect neither attaches it nor sets
        /// its element. Xamarin.Forms does both when an effect is added.
        /// </summary>
        public IList<Effect> Effects { get; } = new List<Effect>();

        #endregion

        #region Methods

        /// <summary>
        /// The element registered under this name in the nearest name scope (x:Name), or null.
        /// </summary>
        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
            {
                if (e.NameScope != null)
                {
                    return e.NameScope.FindByName(name);
                }
            }
            return null;
        }

        #endregion
    }

    /// <summary>
    /// FindByName with a type, as XamlG's InitializeComponent calls it.
    /// </summary>
    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            return (T)element.FindByName(name);
        }
    }

    #endregion

    #region Collections

    /// <summary>
    /// A list whose items get the owner as parent (or as BindingContext donor when they are not elements).
    /// </summary>
    internal class OwnedCollection<T> : ObservableCollection<T> where T : class
    {
        private readonly BindableObject _owner;
        private readonly Action<T> _added;
        private readonly Action<T> _removed;

        public OwnedCollection(BindableObject owner, Action<T> added = null, Action<T> removed = null)
        {
            _owner = owner;
            _added = added;
            _removed = removed;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Attach(item);

            // An item inserted before others takes its place among the logical children too (Children.Insert)
            var next = index + 1 < Count ? this[index + 1] as BindableObject : null;
            if (next != null && item is BindableObject child && _owner.ContextChildren.Contains(next))
            {
                _owner.ContextChildren.Remove(child);
                _owner.ContextChildren.Insert(_owner.ContextChildren.IndexOf(next), child);
            }
        }

        protected override void SetItem(int index, T item)
        {
            Detach(this[index]);
            base.SetItem(index, item);
            Attach(item);
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            Detach(item);
        }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            foreach (var item in items)
            {
                Detach(item);
            }
        }

        private void Attach(T item)
        {
            var element = item as Element;
            var owner = _owner as Element;
            if (element != null && owner != null)
            {
                element.Parent = owner;
            }
            else if (item is BindableObject)
            {
                _owner.AddContextChild(item as BindableObject);
            }
            _added?.Invoke(item);
        }

        private void Detach(T item)
        {
            var element = item as Element;
            if (element != null && element.Parent == _owner)
            {
                element.Parent = null;
            }
            else if (item is BindableObject)
            {
                _owner.RemoveContextChild(item as BindableObject);
            }
            _removed?.Invoke(item);
        }
    }

    #endregion

    #region VisualElement and View

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused)
        {
            VisualElement = visualElement;
            IsFocused = isFocused;
        }

        public VisualElement VisualElement { get; private set; }
        public bool IsFocused { get; private set; }
    }

    /// <summary>
    /// An element that can be shown: visibility, size requests, colors, focus, behaviors, resources.
    /// </summary>
    public class VisualElement : Element
    {
        #region Bindable properties

        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible", typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create("IsEnabled", typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsFocusedProperty = BindableProperty.Create("IsFocused", typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create("HeightRequest", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create("WidthRequest", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create("Scale", typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty ScaleXProperty = BindableProperty.Create("ScaleX", typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty ScaleYProperty = BindableProperty.Create("ScaleY", typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty StyleProperty = BindableProperty.Create("Style", typeof(Style), typeof(VisualElement), null);

        #endregion

        #region Fields

        private ResourceDictionary _resources;

        #endregion

        public VisualElement()
        {
            Behaviors = new OwnedCollection<Behavior>(this, b => b.AttachTo(this), b => b.DetachFrom(this));
        }

        #region Properties

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty) && IsEnabledCore; }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>
        /// False when the control itself is disabled (e.g. a button whose command cannot execute).
        /// </summary>
        protected virtual bool IsEnabledCore
        {
            get { return true; }
        }

        public bool IsFocused
        {
            get { return (bool)GetValue(IsFocusedProperty); }
        }

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public double HeightRequest
        {
            get { return (double)GetValue(HeightRequestProperty); }
            set { SetValue(HeightRequestProperty, value); }
        }

        public double WidthRequest
        {
            get { return (double)GetValue(WidthRequestProperty); }
            set { SetValue(WidthRequestProperty, value); }
        }

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public double ScaleX
        {
            get { return (double)GetValue(ScaleXProperty); }
            set { SetValue(ScaleXProperty, value); }
        }

        public double ScaleY
        {
            get { return (double)GetValue(ScaleYProperty); }
            set { SetValue(ScaleYProperty, value); }
        }

        public Style Style
        {
            get { return (Style)GetValue(StyleProperty); }
            set { SetValue(StyleProperty, value); }
        }

        /// <summary>
        /// Nothing is laid out: the size is the requested one (0 when none).
        /// </summary>
        public double Height { get { return Math.Max(0, HeightRequest); } }
        public double Width { get { return Math.Max(0, WidthRequest); } }
        /// <summary>
        /// X is fixed at 0 here, because nothing is laid out. In Xamarin.Forms, X is the laid-out
        /// position.
        /// </summary>
        public double X { get { return 0; } }
        public double Y { get; internal set; }

        public IList<Behavior> Behaviors { get; private set; }

        public ResourceDictionary Resources
        {
            get { return _resources ?? (_resources = new ResourceDictionary()); }
            set { _resources = value; }
        }

        #endregion

        #region Focus

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        /// <summary>
        /// Gives the focus to the element (the element that had it loses it).
        /// </summary>
        public bool Focus()
        {
            if (IsFocused)
            {
                return true;
            }
            // Here focus moves at once through Internals.FocusTracker, and the method returns true
            // in every case. Xamarin.Forms asks the platform through FocusChangeRequested and
            // returns false when nothing handles the request.
            Internals.FocusTracker.Focus(this);
            return true;
        }

        public void Unfocus()
        {
            if (IsFocused)
            {
                Internals.FocusTracker.Unfocus(this);
            }
        }

        internal void SetFocused(bool isFocused)
        {
            SetValueCore(IsFocusedProperty, isFocused, false, false);
            if (isFocused)
            {
                Focused?.Invoke(this, new FocusEventArgs(this, true));
            }
            else
            {
                Unfocused?.Invoke(this, new FocusEventArgs(this, false));
            }
        }

        #endregion
    }

    /// <summary>
    /// A visual element placed in a layout: margin, alignment options, gesture recognizers.
    /// </summary>
    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BindableProperty.Create("Margin", typeof(Thickness), typeof(View), default(Thickness));
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create("HorizontalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create("VerticalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);

        public View()
        {
            GestureRecognizers = new OwnedCollection<IGestureRecognizer>(this);
        }

        public Thickness Margin
        {
            get { return (Thickness)GetValue(MarginProperty); }
            set { SetValue(MarginProperty, value); }
        }

        public LayoutOptions HorizontalOptions
        {
            get { return (LayoutOptions)GetValue(HorizontalOptionsProperty); }
            set { SetValue(HorizontalOptionsProperty, value); }
        }

        public LayoutOptions VerticalOptions
        {
            get { return (LayoutOptions)GetValue(VerticalOptionsProperty); }
            set { SetValue(VerticalOptionsProperty, value); }
        }

        public IList<IGestureRecognizer> GestureRecognizers { get; private set; }
    }

    #endregion

    #region Behaviors and effects

    public interface IAttachedObject
    {
        void AttachTo(BindableObject bindable);
        void DetachFrom(BindableObject bindable);
    }

    /// <summary>
    /// A behavior attached to an element through its Behaviors list.
    /// </summary>
    public abstract class Behavior : BindableObject, IAttachedObject
    {
        protected Behavior() : this(typeof(BindableObject))
        {
        }

        internal Behavior(Type associatedType)
        {
            AssociatedType = associatedType;
        }

        protected Type AssociatedType { get; private set; }

        void IAttachedObject.AttachTo(BindableObject bindable)
        {
            AttachTo(bindable);
        }

        void IAttachedObject.DetachFrom(BindableObject bindable)
        {
            DetachFrom(bindable);
        }

        internal void AttachTo(BindableObject bindable)
        {
            // This stub does not check that bindable is an instance of AssociatedType, where
            // Xamarin.Forms throws InvalidOperationException. Here a mismatch fails only in the
            // cast in Behavior<T>, with an InvalidCastException.
            OnAttachedTo(bindable);
        }

        internal void DetachFrom(BindableObject bindable)
        {
            OnDetachingFrom(bindable);
        }

        protected virtual void OnAttachedTo(BindableObject bindable)
        {
        }

        protected virtual void OnDetachingFrom(BindableObject bindable)
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            OnAttachedTo((T)bindable);
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            OnDetachingFrom((T)bindable);
            base.OnDetachingFrom(bindable);
        }

        protected virtual void OnAttachedTo(T bindable)
        {
        }

        protected virtual void OnDetachingFrom(T bindable)
        {
        }
    }

    public class Effect
    {
        internal Effect()
        {
        }

        /// <summary>
        /// ResolveId is the only member of Effect in this stub. The Xamarin.Forms Effect also
        /// carries Element, IsAttached and the OnAttached and OnDetached overrides.
        /// </summary>
        public string ResolveId { get; internal set; }
    }

    /// <summary>
    /// An effect named by its id (resolved by a platform; nothing is drawn here).
    /// </summary>
    public class RoutingEffect : Effect
    {
        protected RoutingEffect(string effectId)
        {
            ResolveId = effectId;
        }
    }

    #endregion

    #region Gestures

    public interface IGestureRecognizer
    {
    }

    public class GestureRecognizer : Element, IGestureRecognizer
    {
    }

    /// <summary>
    /// A tap on a view: raises Tapped and executes Command with CommandParameter.
    /// </summary>
    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty NumberOfTapsRequiredProperty = BindableProperty.Create("NumberOfTapsRequired", typeof(int), typeof(TapGestureRecognizer), 1);

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public int NumberOfTapsRequired
        {
            get { return (int)GetValue(NumberOfTapsRequiredProperty); }
            set { SetValue(NumberOfTapsRequiredProperty, value); }
        }

        public event EventHandler Tapped;

        /// <summary>
        /// What the platform calls when the user taps the view carrying this recognizer.
        /// </summary>
        public void SendTapped(View sender)
        {
            var command = Command;
            object parameter = CommandParameter;
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
            Tapped?.Invoke(sender, new TappedEventArgs(parameter));
        }
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter)
        {
            Parameter = parameter;
        }

        public object Parameter { get; private set; }
    }

    #endregion
}
