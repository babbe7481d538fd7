// Stand-in for Xamarin.Forms (not available here): templates and lists (DataTemplate, CollectionView,
// ListView, cells). A list creates one row per item of ItemsSource from its ItemTemplate, with the item as the
// row's BindingContext, and re-creates them when the source raises CollectionChanged. The rows are public
// (TemplatedItems) so the platform can show them; it selects or taps them through the public members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    #region Templates

    /// <summary>
    /// A template that creates a new element tree each time (XAML content or a factory).
    /// </summary>
    public class DataTemplate
    {
        public DataTemplate()
        {
        }

        public DataTemplate(Func<object> loadTemplate)
        {
            LoadTemplate = loadTemplate;
        }

        public DataTemplate(Type type) : this(() => Activator.CreateInstance(type))
        {
        }

        public Func<object> LoadTemplate { get; set; }

        public object CreateContent()
        {
            // With no LoadTemplate set, this stub returns null, and the lists below then fall back
            // to a Label showing the item's text; Xamarin.Forms instead throws
            // InvalidOperationException.
            return LoadTemplate?.Invoke();
        }
    }

    public abstract class Cell : Element
    {
        public event EventHandler Tapped;

        /// <summary>
        /// In this stub this is a plain property, so bindings and styles cannot set it; in
        /// Xamarin.Forms it is backed by the bindable Cell.IsEnabledProperty.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        internal void OnTapped()
        {
            Tapped?.Invoke(this, EventArgs.Empty);
        }
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        private View _view;

        public View View
        {
            get { return _view; }
            set
            {
                Layout.Reparent(this, _view, value);
                _view = value;
            }
        }
    }

    #endregion

    #region Items views

    public interface IItemsLayout
    {
    }

    public class ItemsLayout : BindableObject, IItemsLayout
    {
    }

    public class LinearItemsLayout : ItemsLayout
    {
        public static readonly IItemsLayout Vertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        public static readonly IItemsLayout Horizontal = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);

        public LinearItemsLayout()
        {
        }

        public LinearItemsLayout(ItemsLayoutOrientation orientation)
        {
            Orientation = orientation;
        }

        public ItemsLayoutOrientation Orientation { get; set; }
        public double ItemSpacing { get; set; }
    }

    /// <summary>
    /// Rows made from a template per item of a source, re-made when the source changes.
    /// </summary>
    internal sealed class TemplatedRows<TRow> where TRow : Element
    {
        private readonly Element _owner;
        private readonly Func<object, DataTemplate, TRow> _create;
        private IEnumerable _source;
        private DataTemplate _template;

        public TemplatedRows(Element owner, Func<object, DataTemplate, TRow> create)
        {
            _owner = owner;
            _create = create;
        }

        public List<TRow> Rows { get; private set; } = new List<TRow>();

        public void SetSource(IEnumerable source)
        {
            var oldNotifier = _source as INotifyCollectionChanged;
            if (oldNotifier != null)
            {
                oldNotifier.CollectionChanged -= OnCollectionChanged;
            }
            _source = source;
            var newNotifier = _source as INotifyCollectionChanged;
            if (newNotifier != null)
            {
                newNotifier.CollectionChanged += OnCollectionChanged;
            }
            Rebuild();
        }

        public void SetTemplate(DataTemplate template)
        {
            _template = template;
            Rebuild();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        private void Rebuild()
        {
            foreach (var row in Rows)
            {
                // The old rows stop following their items
                row.BindingContext = null;
                row.Parent = null;
            }
            var rows = new List<TRow>();
            if (_source != null)
            {
                foreach (var item in _source.Cast<object>().ToList())
                {
                    TRow row = _create(item, _template);
                    row.BindingContext = item;
                    row.Parent = _owner;
                    rows.Add(row);
                }
            }
            Rows = rows;
        }
    }

    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b)._rows.SetSource((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b)._rows.SetTemplate((DataTemplate)n));

        private readonly TemplatedRows<View> _rows;

        protected ItemsView()
        {
            _rows = new TemplatedRows<View>(this, CreateRow);
        }

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }

        /// <summary>
        /// The rows, one per item in source order; each row's BindingContext is its item.
        /// </summary>
        public IReadOnlyList<View> TemplatedItems
        {
            get { return _rows.Rows; }
        }

        private static View CreateRow(object item, DataTemplate template)
        {
            object content = template?.CreateContent();
            var cell = content as ViewCell;
            if (cell != null)
            {
                return cell.View;
            }
            return content as View ?? new Label { Text = item?.ToString() };
        }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IReadOnlyList<object> previousSelection, IReadOnlyList<object> currentSelection)
        {
            PreviousSelection = previousSelection;
            CurrentSelection = currentSelection;
        }

        public IReadOnlyList<object> PreviousSelection { get; private set; }
        public IReadOnlyList<object> CurrentSelection { get; private set; }
    }

    public class SelectableItemsView : ItemsView
    {
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create("SelectionMode", typeof(SelectionMode), typeof(SelectableItemsView), SelectionMode.None);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(SelectableItemsView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SelectableItemsView)b).OnSelectionChanged(o, n));
        public static readonly BindableProperty SelectionChangedCommandProperty = BindableProperty.Create("SelectionChangedCommand", typeof(ICommand), typeof(SelectableItemsView), null);
        public static readonly BindableProperty SelectionChangedCommandParameterProperty = BindableProperty.Create("SelectionChangedCommandParameter", typeof(object), typeof(SelectableItemsView), null);

        public SelectionMode SelectionMode { get { return (SelectionMode)GetValue(SelectionModeProperty); } set { SetValue(SelectionModeProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public ICommand SelectionChangedCommand { get { return (ICommand)GetValue(SelectionChangedCommandProperty); } set { SetValue(SelectionChangedCommandProperty, value); } }
        public object SelectionChangedCommandParameter { get { return GetValue(SelectionChangedCommandParameterProperty); } set { SetValue(SelectionChangedCommandParameterProperty, value); } }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        private void OnSelectionChanged(object oldItem, object newItem)
        {
            var previous = oldItem == null ? new List<object>() : new List<object> { oldItem };
            var current = newItem == null ? new List<object>() : new List<object> { newItem };
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(previous, current));
            var command = SelectionChangedCommand;
            object parameter = SelectionChangedCommandParameter;
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }

    public class StructuredItemsView : SelectableItemsView
    {
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create("ItemsLayout", typeof(IItemsLayout), typeof(StructuredItemsView), LinearItemsLayout.Vertical);

        public IItemsLayout ItemsLayout { get { return (IItemsLayout)GetValue(ItemsLayoutProperty); } set { SetValue(ItemsLayoutProperty, value); } }
    }

    /// <summary>
    /// A list of templated rows; the user selects one by setting SelectedItem (when SelectionMode allows it).
    /// </summary>
    public class CollectionView : StructuredItemsView
    {
    }

    #endregion

    #region ListView

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex)
        {
            Group = group;
            Item = item;
            ItemIndex = itemIndex;
        }

        public object Group { get; private set; }
        public object Item { get; private set; }
        public int ItemIndex { get; private set; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex)
        {
            SelectedItem = selectedItem;
            SelectedItemIndex = selectedItemIndex;
        }

        public object SelectedItem { get; private set; }
        public int SelectedItemIndex { get; private set; }
    }

    /// <summary>
    /// A list of cells; the user taps a row through NotifyRowTapped (selection, ItemSelected, ItemTapped).
    /// </summary>
    public class ListView : View
    {
        #region Bindable properties

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b)._rows.SetSource((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b)._rows.SetTemplate((DataTemplate)n));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(ListView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((ListView)b).OnSelectedItemChanged(n));
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create("SelectionMode", typeof(ListViewSelectionMode), typeof(ListView), ListViewSelectionMode.Single);
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create("RowHeight", typeof(int), typeof(ListView), -1);

        #endregion

        private readonly TemplatedRows<Cell> _rows;

        public ListView()
        {
            _rows = new TemplatedRows<Cell>(this, CreateRow);
        }

        #region Properties

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public ListViewSelectionMode SelectionMode { get { return (ListViewSelectionMode)GetValue(SelectionModeProperty); } set { SetValue(SelectionModeProperty, value); } }
        public int RowHeight { get { return (int)GetValue(RowHeightProperty); } set { SetValue(RowHeightProperty, value); } }

        /// <summary>
        /// The cells, one per item in source order; each cell's BindingContext is its item.
        /// </summary>
        public IReadOnlyList<Cell> TemplatedItems
        {
            get { return _rows.Rows; }
        }

        #endregion

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        #region Methods

        /// <summary>
        /// What the platform calls when the user taps the row at this index.
        /// </summary>
        public void NotifyRowTapped(int index)
        {
            var cell = _rows.Rows[index];
            object item = cell.BindingContext;
            if (SelectionMode != ListViewSelectionMode.None)
            {
                SelectedItem = item;
            }
            cell.OnTapped();
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, index));
        }

        private void OnSelectedItemChanged(object item)
        {
            int index = _rows.Rows.FindIndex(c => Equals(c.BindingContext, item));
            ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(item, index));
        }

        private static Cell CreateRow(object item, DataTemplate template)
        {
            object content = template?.CreateContent();
            var cell = content as Cell;
            if (cell != null)
            {
                return cell;
            }
            return new ViewCell { View = content as View ?? new Label { Text = item?.ToString() } };
        }

        #endregion
    }

    #endregion
}
