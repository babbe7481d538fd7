// Stand-in for Xamarin.Forms (not available here): the controls (Label, Entry, Button, ImageButton, Image,
// BoxView, CheckBox, Picker, WebView) with their bindable properties, events and commands, and the public
// Send* methods through which the platform (the device) passes on what the user does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    #region Text

    /// <summary>
    /// A read-only text.
    /// </summary>
    [ContentProperty("Text")]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Label), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Label), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Label), 14d);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(Label), FontAttributes.None);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily", typeof(string), typeof(Label), null);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create("HorizontalTextAlignment", typeof(TextAlignment), typeof(Label), TextAlignment.Start);
        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create("VerticalTextAlignment", typeof(TextAlignment), typeof(Label), TextAlignment.Start);
        public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create("LineBreakMode", typeof(LineBreakMode), typeof(Label), LineBreakMode.WordWrap);
        public static readonly BindableProperty TextDecorationsProperty = BindableProperty.Create("TextDecorations", typeof(TextDecorations), typeof(Label), TextDecorations.None);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(Label), default(Thickness));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontAttributes FontAttributes { get { return (FontAttributes)GetValue(FontAttributesProperty); } set { SetValue(FontAttributesProperty, value); } }
        public string FontFamily { get { return (string)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public TextAlignment HorizontalTextAlignment { get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); } set { SetValue(HorizontalTextAlignmentProperty, value); } }
        public TextAlignment VerticalTextAlignment { get { return (TextAlignment)GetValue(VerticalTextAlignmentProperty); } set { SetValue(VerticalTextAlignmentProperty, value); } }
        public LineBreakMode LineBreakMode { get { return (LineBreakMode)GetValue(LineBreakModeProperty); } set { SetValue(LineBreakModeProperty, value); } }
        public TextDecorations TextDecorations { get { return (TextDecorations)GetValue(TextDecorationsProperty); } set { SetValue(TextDecorationsProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue)
        {
            OldTextValue = oldTextValue;
            NewTextValue = newTextValue;
        }

        public string OldTextValue { get; private set; }
        public string NewTextValue { get; private set; }
    }

    /// <summary>
    /// A view the user types text into: Text (two-way), keyboard, TextChanged.
    /// </summary>
    public class InputView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(InputView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create("Keyboard", typeof(Keyboard), typeof(InputView), Keyboard.Default);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create("Placeholder", typeof(string), typeof(InputView), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(InputView), Color.Default);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public Keyboard Keyboard { get { return (Keyboard)GetValue(KeyboardProperty); } set { SetValue(KeyboardProperty, value); } }
        public string Placeholder { get { return (string)GetValue(PlaceholderProperty); } set { SetValue(PlaceholderProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }

        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    /// <summary>
    /// A one-line entry: Completed is raised when the user validates (SendCompleted).
    /// </summary>
    public class Entry : InputView
    {
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create("IsPassword", typeof(bool), typeof(Entry), false);
        public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create("ReturnType", typeof(ReturnType), typeof(Entry), ReturnType.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Entry), 14d);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(Entry), FontAttributes.None);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create("HorizontalTextAlignment", typeof(TextAlignment), typeof(Entry), TextAlignment.Start);
        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create("VerticalTextAlignment", typeof(TextAlignment), typeof(Entry), TextAlignment.Center);

        public bool IsPassword { get { return (bool)GetValue(IsPasswordProperty); } set { SetValue(IsPasswordProperty, value); } }
        public ReturnType ReturnType { get { return (ReturnType)GetValue(ReturnTypeProperty); } set { SetValue(ReturnTypeProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontAttributes FontAttributes { get { return (FontAttributes)GetValue(FontAttributesProperty); } set { SetValue(FontAttributesProperty, value); } }
        public TextAlignment HorizontalTextAlignment { get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); } set { SetValue(HorizontalTextAlignmentProperty, value); } }
        public TextAlignment VerticalTextAlignment { get { return (TextAlignment)GetValue(VerticalTextAlignmentProperty); } set { SetValue(VerticalTextAlignmentProperty, value); } }

        public event EventHandler Completed;

        /// <summary>
        /// What the platform calls when the user presses the return key of the entry.
        /// </summary>
        public void SendCompleted()
        {
            if (!IsEnabled)
            {
                return;
            }
            // Only Completed is raised here. Xamarin.Forms also runs ReturnCommand with
            // ReturnCommandParameter at this point, and this stub has no such command.
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }

    #endregion

    #region Buttons and images

    /// <summary>
    /// A button: Clicked, then Command with CommandParameter; disabled while the command cannot execute.
    /// </summary>
    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Button), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Button), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Button), 14d);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(Button), FontAttributes.None);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily", typeof(string), typeof(Button), null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(Button), null,
            propertyChanged: (b, o, n) => ((Button)b).OnCommandChanged((ICommand)o, (ICommand)n));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(Button), null);
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create("ImageSource", typeof(ImageSource), typeof(Button), null);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create("CornerRadius", typeof(int), typeof(Button), -1);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(Button), Color.Default);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(Button), default(Thickness));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontAttributes FontAttributes { get { return (FontAttributes)GetValue(FontAttributesProperty); } set { SetValue(FontAttributesProperty, value); } }
        public string FontFamily { get { return (string)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        public ImageSource ImageSource { get { return (ImageSource)GetValue(ImageSourceProperty); } set { SetValue(ImageSourceProperty, value); } }
        public int CornerRadius { get { return (int)GetValue(CornerRadiusProperty); } set { SetValue(CornerRadiusProperty, value); } }
        public Color BorderColor { get { return (Color)GetValue(BorderColorProperty); } set { SetValue(BorderColorProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }

        /// <summary>
        /// The former name of ImageSource (a file image).
        /// </summary>
        public FileImageSource Image
        {
            get { return ImageSource as FileImageSource; }
            set { ImageSource = value; }
        }

        public event EventHandler Clicked;

        protected override bool IsEnabledCore
        {
            get { return Command == null || Command.CanExecute(CommandParameter); }
        }

        /// <summary>
        /// What the platform calls when the user taps the button (nothing happens while it is disabled).
        /// </summary>
        public void SendClicked()
        {
            if (!IsEnabled)
            {
                return;
            }
            // Here Clicked is raised before Command runs. Xamarin.Forms executes Command first and
            // then raises Clicked.
            Clicked?.Invoke(this, EventArgs.Empty);
            var command = Command;
            if (command != null && command.CanExecute(CommandParameter))
            {
                command.Execute(CommandParameter);
            }
        }

        private void OnCommandChanged(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
            {
                oldCommand.CanExecuteChanged -= OnCanExecuteChanged;
            }
            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += OnCanExecuteChanged;
            }
            OnPropertyChanged(nameof(IsEnabled));
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(IsEnabled));
        }
    }

    public class ImageButton : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(ImageButton), null);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create("Aspect", typeof(Aspect), typeof(ImageButton), Aspect.AspectFit);
        /// <summary>
        /// This property has no propertyChanged handler, so setting Command, or a change in its
        /// CanExecute, raises no IsEnabled change notification. Xamarin.Forms' ImageButton follows
        /// CanExecuteChanged as Button does.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(ImageButton), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(ImageButton), null);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create("CornerRadius", typeof(int), typeof(ImageButton), 0);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(ImageButton), Color.Default);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(ImageButton), default(Thickness));

        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Aspect Aspect { get { return (Aspect)GetValue(AspectProperty); } set { SetValue(AspectProperty, value); } }
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        public int CornerRadius { get { return (int)GetValue(CornerRadiusProperty); } set { SetValue(CornerRadiusProperty, value); } }
        public Color BorderColor { get { return (Color)GetValue(BorderColorProperty); } set { SetValue(BorderColorProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }

        public event EventHandler Clicked;

        protected override bool IsEnabledCore
        {
            get { return Command == null || Command.CanExecute(CommandParameter); }
        }

        /// <summary>
        /// What the platform calls when the user taps the image button.
        /// </summary>
        public void SendClicked()
        {
            if (!IsEnabled)
            {
                return;
            }
            // As in Button here, Clicked comes before Command, which is the reverse of
            // Xamarin.Forms' order.
            Clicked?.Invoke(this, EventArgs.Empty);
            var command = Command;
            if (command != null && command.CanExecute(CommandParameter))
            {
                command.Execute(CommandParameter);
            }
        }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(Image), null);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create("Aspect", typeof(Aspect), typeof(Image), Aspect.AspectFit);

        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Aspect Aspect { get { return (Aspect)GetValue(AspectProperty); } set { SetValue(AspectProperty, value); } }
    }

    public class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create("Color", typeof(Color), typeof(BoxView), Color.Default);

        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }
    }

    #endregion

    #region Check box and picker

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value)
        {
            Value = value;
        }

        public bool Value { get; private set; }
    }

    /// <summary>
    /// A check box: IsChecked (two-way) and CheckedChanged.
    /// </summary>
    public class CheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create("IsChecked", typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CheckBox)b).CheckedChanged?.Invoke(b, new CheckedChangedEventArgs((bool)n)));
        public static readonly BindableProperty ColorProperty = BindableProperty.Create("Color", typeof(Color), typeof(CheckBox), Color.Default);

        public bool IsChecked { get { return (bool)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }

        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
    }

    /// <summary>
    /// A picker: Items (the texts shown), ItemsSource with ItemDisplayBinding, SelectedIndex and SelectedItem (two-way).
    /// </summary>
    public class Picker : View
    {
        #region Bindable properties

        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(Picker), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Picker), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Picker), 14d);
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IList), typeof(Picker), null,
            propertyChanged: (b, o, n) => ((Picker)b).OnItemsSourceChanged((IList)o, (IList)n));
        /// <summary>
        /// This property has no coerceValue, so an index outside -1 to Items.Count - 1 is stored as
        /// given and SelectedItem becomes null. Xamarin.Forms clamps the index into that range.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create("SelectedIndex", typeof(int), typeof(Picker), -1, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Picker)b).OnSelectedIndexChanged());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(Picker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Picker)b).OnSelectedItemChanged(n));

        #endregion

        #region Fields

        private BindingBase _itemDisplayBinding;

        #endregion

        #region Properties

        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public IList ItemsSource { get { return (IList)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }

        /// <summary>
        /// In this stub Items is a plain list and stays editable while ItemsSource is set. In
        /// Xamarin.Forms, changing Items while ItemsSource is set throws InvalidOperationException.
        /// </summary>
        public IList<string> Items { get; } = new List<string>();

        public BindingBase ItemDisplayBinding
        {
            get { return _itemDisplayBinding; }
            set
            {
                _itemDisplayBinding = value;
                ResetItems();
            }
        }

        #endregion

        public event EventHandler SelectedIndexChanged;

        #region Methods

        private void OnItemsSourceChanged(IList oldSource, IList newSource)
        {
            var oldNotifier = oldSource as INotifyCollectionChanged;
            if (oldNotifier != null)
            {
                oldNotifier.CollectionChanged -= OnCollectionChanged;
            }
            var newNotifier = newSource as INotifyCollectionChanged;
            if (newNotifier != null)
            {
                newNotifier.CollectionChanged += OnCollectionChanged;
            }
            ResetItems();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ResetItems();
        }

        private void ResetItems()
        {
            // When ItemsSource becomes null, this returns early and the previous Items remain.
            // Xamarin.Forms clears Items in that case.
            if (ItemsSource == null)
            {
                return;
            }
            Items.Clear();
            foreach (var item in ItemsSource)
            {
                Items.Add(GetDisplayMember(item));
            }
            int index = SelectedItem == null ? -1 : ItemsSource.IndexOf(SelectedItem);
            SetValueCore(SelectedIndexProperty, index, false, false);
        }

        private string GetDisplayMember(object item)
        {
            var binding = _itemDisplayBinding as Binding;
            object display = binding == null ? item : binding.Evaluate(item);
            return display?.ToString() ?? string.Empty;
        }

        private void OnSelectedIndexChanged()
        {
            int index = SelectedIndex;
            object item;
            if (ItemsSource != null)
            {
                item = index >= 0 && index < ItemsSource.Count ? ItemsSource[index] : null;
            }
            else
            {
                item = index >= 0 && index < Items.Count ? Items[index] : null;
            }
            SetValueCore(SelectedItemProperty, item, false, false);
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnSelectedItemChanged(object item)
        {
            int index = item == null ? -1 : ItemsSource != null ? ItemsSource.IndexOf(item) : Items.IndexOf(item as string);
            SetValueCore(SelectedIndexProperty, index, false, false);
        }

        #endregion
    }

    #endregion

    #region Web view

    /// <summary>
    /// This WebView has an empty body, with no Source, navigation or script members. The
    /// Xamarin.Forms WebView has all of these.
    /// </summary>
    public class WebView : View
    {
    }

    #endregion
}
