// Stand-in for Xamarin.Forms (not available here): containers (ContentView, Frame, ScrollView, layouts with
// children, StackLayout, Grid with its definitions and attached Row/Column, FlexLayout, AbsoluteLayout).
// Nothing is measured or drawn: the containers keep their children and the attached values.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    #region Content containers

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ContentView), null,
            propertyChanged: (b, o, n) => Layout.Reparent((Element)b, (Element)o, (Element)n));

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(Frame), Color.Default);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create("CornerRadius", typeof(float), typeof(Frame), -1f);
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create("HasShadow", typeof(bool), typeof(Frame), true);

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public float CornerRadius
        {
            get { return (float)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public bool HasShadow
        {
            get { return (bool)GetValue(HasShadowProperty); }
            set { SetValue(HasShadowProperty, value); }
        }
    }

    public class ScrolledEventArgs : EventArgs
    {
        public ScrolledEventArgs(double x, double y)
        {
            ScrollX = x;
            ScrollY = y;
        }

        public double ScrollX { get; private set; }
        public double ScrollY { get; private set; }
    }

    /// <summary>
    /// A scrolled container: keeps its scroll position and raises Scrolled when it moves.
    /// </summary>
    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ScrollView), null,
            propertyChanged: (b, o, n) => Layout.Reparent((Element)b, (Element)o, (Element)n));
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create("Orientation", typeof(ScrollOrientation), typeof(ScrollView), ScrollOrientation.Vertical);
        public static readonly BindableProperty ScrollXProperty = BindableProperty.Create("ScrollX", typeof(double), typeof(ScrollView), 0d);
        public static readonly BindableProperty ScrollYProperty = BindableProperty.Create("ScrollY", typeof(double), typeof(ScrollView), 0d);

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public ScrollOrientation Orientation
        {
            get { return (ScrollOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public double ScrollX
        {
            get { return (double)GetValue(ScrollXProperty); }
        }

        public double ScrollY
        {
            get { return (double)GetValue(ScrollYProperty); }
        }

        public event EventHandler<ScrolledEventArgs> Scrolled;

        /// <summary>
        /// Here the animated flag is ignored and no platform scroll happens: the position is set
        /// and Scrolled is raised at once, so the task is already complete on return. In
        /// Xamarin.Forms the task completes only after the renderer reports that the scroll has
        /// finished.
        /// </summary>
        public Task ScrollToAsync(double x, double y, bool animated)
        {
            SendScrollFinished(x, y);
            return Task.CompletedTask;
        }

        /// <summary>
        /// What the platform calls when the user scrolls to a position.
        /// </summary>
        public void SendScrollFinished(double x, double y)
        {
            SetValue(ScrollXProperty, x);
            SetValue(ScrollYProperty, y);
            Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
        }
    }

    #endregion

    #region Layouts

    /// <summary>
    /// A view holding other views: padding and clipping.
    /// </summary>
    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(Layout), default(Thickness));
        public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.Create("IsClippedToBounds", typeof(bool), typeof(Layout), false);

        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        public bool IsClippedToBounds
        {
            get { return (bool)GetValue(IsClippedToBoundsProperty); }
            set { SetValue(IsClippedToBoundsProperty, value); }
        }

        internal static void Reparent(Element owner, Element oldChild, Element newChild)
        {
            if (oldChild != null && oldChild.Parent == owner)
            {
                oldChild.Parent = null;
            }
            if (newChild != null)
            {
                newChild.Parent = owner;
            }
        }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout()
        {
            Children = new OwnedCollection<T>(this);
        }

        public IList<T> Children { get; private set; }
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create("Orientation", typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create("Spacing", typeof(double), typeof(StackLayout), 6d);

        public StackOrientation Orientation
        {
            get { return (StackOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }
    }

    #endregion

    #region Grid

    public sealed class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create("Height", typeof(GridLength), typeof(RowDefinition), GridLength.Star);

        public GridLength Height
        {
            get { return (GridLength)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
    }

    public sealed class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create("Width", typeof(GridLength), typeof(ColumnDefinition), GridLength.Star);

        public GridLength Width
        {
            get { return (GridLength)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
    }

    public sealed class RowDefinitionCollection : ObservableCollection<RowDefinition>
    {
    }

    public sealed class ColumnDefinitionCollection : ObservableCollection<ColumnDefinition>
    {
    }

    /// <summary>
    /// A grid: row/column definitions, spacings, and the attached Row, Column, RowSpan, ColumnSpan of its children.
    /// </summary>
    public class Grid : Layout<View>
    {
        #region Bindable properties

        /// <summary>
        /// In Xamarin.Forms these attached properties validate their values and reject the others:
        /// Row and Column may not be negative, and RowSpan and ColumnSpan must be at least 1. This
        /// stub stores any int.
        /// </summary>
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create("RowSpacing", typeof(double), typeof(Grid), 6d);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create("ColumnSpacing", typeof(double), typeof(Grid), 6d);

        #endregion

        public Grid()
        {
            Children = new GridChildren(this);
        }

        #region Properties

        public new IGridList<View> Children { get; private set; }

        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();

        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();

        public double RowSpacing
        {
            get { return (double)GetValue(RowSpacingProperty); }
            set { SetValue(RowSpacingProperty, value); }
        }

        public double ColumnSpacing
        {
            get { return (double)GetValue(ColumnSpacingProperty); }
            set { SetValue(ColumnSpacingProperty, value); }
        }

        #endregion

        #region Attached

        public static int GetRow(BindableObject bindable) { return (int)bindable.GetValue(RowProperty); }
        public static void SetRow(BindableObject bindable, int value) { bindable.SetValue(RowProperty, value); }
        public static int GetColumn(BindableObject bindable) { return (int)bindable.GetValue(ColumnProperty); }
        public static void SetColumn(BindableObject bindable, int value) { bindable.SetValue(ColumnProperty, value); }
        public static int GetRowSpan(BindableObject bindable) { return (int)bindable.GetValue(RowSpanProperty); }
        public static void SetRowSpan(BindableObject bindable, int value) { bindable.SetValue(RowSpanProperty, value); }
        public static int GetColumnSpan(BindableObject bindable) { return (int)bindable.GetValue(ColumnSpanProperty); }
        public static void SetColumnSpan(BindableObject bindable, int value) { bindable.SetValue(ColumnSpanProperty, value); }

        #endregion

        public interface IGridList<T> : IList<T> where T : View
        {
            void Add(View view, int left, int top);
            void Add(View view, int left, int right, int top, int bottom);
        }

        /// <summary>
        /// The children of a grid, shared with Layout&lt;View&gt;.Children.
        /// </summary>
        private sealed class GridChildren : Collection<View>, IGridList<View>
        {
            private readonly IList<View> _inner;

            public GridChildren(Grid grid) : base(((Layout<View>)grid).Children)
            {
                _inner = ((Layout<View>)grid).Children;
            }

            /// <summary>
            /// This overload checks none of its arguments. Xamarin.Forms throws
            /// ArgumentNullException for a null view and ArgumentOutOfRangeException for a negative
            /// left or top, while this stub stores whatever is passed.
            /// </summary>
            public void Add(View view, int left, int top)
            {
                SetRow(view, top);
                SetColumn(view, left);
                Add(view);
            }

            /// <summary>
            /// The spans are taken as right - left and bottom - top with no checks, so Add(v, 2, 2,
            /// 0, 1) stores ColumnSpan 0. Xamarin.Forms throws ArgumentOutOfRangeException when
            /// left &gt;= right, when top &gt;= bottom, or when left or top is negative.
            /// </summary>
            public void Add(View view, int left, int right, int top, int bottom)
            {
                SetRow(view, top);
                SetRowSpan(view, bottom - top);
                SetColumn(view, left);
                SetColumnSpan(view, right - left);
                Add(view);
            }
        }
    }

    #endregion

    #region FlexLayout and AbsoluteLayout

    /// <summary>
    /// A flex layout: direction, alignment, and the attached Grow, Shrink, Basis of its children.
    /// </summary>
    public class FlexLayout : Layout<View>
    {
        public static readonly BindableProperty DirectionProperty = BindableProperty.Create("Direction", typeof(FlexDirection), typeof(FlexLayout), FlexDirection.Row);
        public static readonly BindableProperty JustifyContentProperty = BindableProperty.Create("JustifyContent", typeof(FlexJustify), typeof(FlexLayout), FlexJustify.Start);
        public static readonly BindableProperty AlignItemsProperty = BindableProperty.Create("AlignItems", typeof(FlexAlignItems), typeof(FlexLayout), FlexAlignItems.Stretch);
        public static readonly BindableProperty GrowProperty = BindableProperty.CreateAttached("Grow", typeof(float), typeof(FlexLayout), 0f);
        public static readonly BindableProperty ShrinkProperty = BindableProperty.CreateAttached("Shrink", typeof(float), typeof(FlexLayout), 1f);
        public static readonly BindableProperty BasisProperty = BindableProperty.CreateAttached("Basis", typeof(FlexBasis), typeof(FlexLayout), FlexBasis.Auto);

        public FlexDirection Direction
        {
            get { return (FlexDirection)GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }

        public FlexJustify JustifyContent
        {
            get { return (FlexJustify)GetValue(JustifyContentProperty); }
            set { SetValue(JustifyContentProperty, value); }
        }

        public FlexAlignItems AlignItems
        {
            get { return (FlexAlignItems)GetValue(AlignItemsProperty); }
            set { SetValue(AlignItemsProperty, value); }
        }

        public static float GetGrow(BindableObject bindable) { return (float)bindable.GetValue(GrowProperty); }
        public static void SetGrow(BindableObject bindable, float value) { bindable.SetValue(GrowProperty, value); }
        public static float GetShrink(BindableObject bindable) { return (float)bindable.GetValue(ShrinkProperty); }
        public static void SetShrink(BindableObject bindable, float value) { bindable.SetValue(ShrinkProperty, value); }
        public static FlexBasis GetBasis(BindableObject bindable) { return (FlexBasis)bindable.GetValue(BasisProperty); }
        public static void SetBasis(BindableObject bindable, FlexBasis value) { bindable.SetValue(BasisProperty, value); }
    }

    public class AbsoluteLayout : Layout<View>
    {
        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout), new Rectangle(0, 0, -1, -1));
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout), AbsoluteLayoutFlags.None);

        public static Rectangle GetLayoutBounds(BindableObject bindable) { return (Rectangle)bindable.GetValue(LayoutBoundsProperty); }
        public static void SetLayoutBounds(BindableObject bindable, Rectangle bounds) { bindable.SetValue(LayoutBoundsProperty, bounds); }
        public static AbsoluteLayoutFlags GetLayoutFlags(BindableObject bindable) { return (AbsoluteLayoutFlags)bindable.GetValue(LayoutFlagsProperty); }
        public static void SetLayoutFlags(BindableObject bindable, AbsoluteLayoutFlags flags) { bindable.SetValue(LayoutFlagsProperty, flags); }
    }

    #endregion

    /// <summary>
    /// Names the property that XAML child elements fill.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
