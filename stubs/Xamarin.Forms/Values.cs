// Stand-in for Xamarin.Forms (not available here): value types (Color, Thickness, GridLength, LayoutOptions,
// Rectangle, FlexBasis, Keyboard, ImageSource) and the enums the project and its XAML use.
using System;
using System.Globalization;

namespace Xamarin.Forms
{
    #region Color

    /// <summary>
    /// A color, as red, green, blue and alpha between 0 and 1 (Default is the "no color" value, alpha -1).
    /// </summary>
    public struct Color : IEquatable<Color>
    {
        #region Fields

        private readonly double _r;
        private readonly double _g;
        private readonly double _b;
        private readonly double _a;
        private readonly bool _isDefault;

        #endregion

        #region Constructors

        public Color(double r, double g, double b, double a)
        {
            _r = Clamp(r);
            _g = Clamp(g);
            _b = Clamp(b);
            _a = Clamp(a);
            _isDefault = false;
        }

        public Color(double r, double g, double b) : this(r, g, b, 1)
        {
        }

        private Color(bool isDefault)
        {
            // In Xamarin.Forms, Color.Default has -1 for red, green and blue as well as alpha;
            // here R, G and B read 0.
            _r = _g = _b = 0;
            _a = -1;
            _isDefault = isDefault;
        }

        #endregion

        #region Properties

        public double R { get { return _r; } }
        public double G { get { return _g; } }
        public double B { get { return _b; } }
        public double A { get { return _a; } }
        public bool IsDefault { get { return _isDefault; } }

        #endregion

        #region Named colors

        public static readonly Color Default = new Color(true);
        public static readonly Color Transparent = FromRgba(255, 255, 255, 0);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color Red = FromRgb(255, 0, 0);
        public static readonly Color Green = FromRgb(0, 128, 0);
        public static readonly Color Orange = FromRgb(255, 165, 0);
        public static readonly Color Gray = FromRgb(128, 128, 128);
        public static readonly Color DimGray = FromRgb(105, 105, 105);
        public static readonly Color LightGray = FromRgb(211, 211, 211);
        public static readonly Color WhiteSmoke = FromRgb(245, 245, 245);
        public static readonly Color Khaki = FromRgb(240, 230, 140);
        public static readonly Color LavenderBlush = FromRgb(255, 240, 245);
        public static readonly Color LightBlue = FromRgb(173, 216, 230);
        public static readonly Color LightGoldenrodYellow = FromRgb(250, 250, 210);
        public static readonly Color LightGreen = FromRgb(144, 238, 144);
        public static readonly Color LightPink = FromRgb(255, 182, 193);
        public static readonly Color LightSeaGreen = FromRgb(32, 178, 170);
        public static readonly Color LightSkyBlue = FromRgb(135, 206, 250);
        public static readonly Color LightSteelBlue = FromRgb(176, 196, 222);
        public static readonly Color YellowGreen = FromRgb(154, 205, 50);

        #endregion

        #region Factories

        public static Color FromRgb(int r, int g, int b)
        {
            return FromRgba(r, g, b, 255);
        }

        public static Color FromRgb(double r, double g, double b)
        {
            return new Color(r, g, b, 1);
        }

        public static Color FromRgba(int r, int g, int b, int a)
        {
            return new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        }

        /// <summary>
        /// Reads RGB, ARGB, RRGGBB or AARRGGBB, with or without a leading '#'.
        /// </summary>
        public static Color FromHex(string hex)
        {
            if (hex == null)
            {
                return Default;
            }
            string s = hex.Trim().TrimStart('#');
            int value;
            if (!int.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value) && !(s.Length == 8 && uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _)))
            {
                return Default;
            }
            Func<int, int> digit = i => Convert.ToInt32(s.Substring(i, 1), 16) * 17;
            Func<int, int> pair = i => Convert.ToInt32(s.Substring(i, 2), 16);
            switch (s.Length)
            {
                case 3:
                    return FromRgb(digit(0), digit(1), digit(2));
                case 4:
                    return FromRgba(digit(1), digit(2), digit(3), digit(0));
                case 6:
                    return FromRgb(pair(0), pair(2), pair(4));
                case 8:
                    return FromRgba(pair(2), pair(4), pair(6), pair(0));
                default:
                    return Default;
            }
        }

        private static Color FromHsla(double h, double s, double l, double a)
        {
            double r = l, g = l, b = l;
            if (s != 0)
            {
                double q = l < 0.5 ? l * (1 + s) : l + s - l * s;
                double p = 2 * l - q;
                r = HueToRgb(p, q, h + 1.0 / 3);
                g = HueToRgb(p, q, h);
                b = HueToRgb(p, q, h - 1.0 / 3);
            }
            return new Color(r, g, b, a);
        }

        #endregion

        #region Methods

        public Color AddLuminosity(double delta)
        {
            if (_isDefault)
            {
                return this;
            }
            double h, s, l;
            ToHsl(out h, out s, out l);
            return FromHsla(h, s, Clamp(l + delta), _a);
        }

        /// <summary>
        /// "#AARRGGBB".
        /// </summary>
        private string ToHex()
        {
            return "#" + ToByte(_a).ToString("X2") + ToByte(_r).ToString("X2") + ToByte(_g).ToString("X2") + ToByte(_b).ToString("X2");
        }

        public override string ToString()
        {
            // Gives "#AARRGGBB" or "Default", unlike Xamarin.Forms, whose Color.ToString lists A,
            // R, G, B, hue, saturation and luminosity by name.
            return _isDefault ? "Default" : ToHex();
        }

        public bool Equals(Color other)
        {
            return _isDefault == other._isDefault && _r == other._r && _g == other._g && _b == other._b && _a == other._a;
        }

        public override bool Equals(object obj)
        {
            return obj is Color && Equals((Color)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(_r, _g, _b, _a, _isDefault);
        }

        public static bool operator ==(Color a, Color b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Color a, Color b)
        {
            return !a.Equals(b);
        }

        private void ToHsl(out double h, out double s, out double l)
        {
            double max = Math.Max(_r, Math.Max(_g, _b));
            double min = Math.Min(_r, Math.Min(_g, _b));
            l = (max + min) / 2;
            h = s = 0;
            if (max == min)
            {
                return;
            }
            double d = max - min;
            s = l > 0.5 ? d / (2 - max - min) : d / (max + min);
            if (max == _r)
            {
                h = (_g - _b) / d + (_g < _b ? 6 : 0);
            }
            else if (max == _g)
            {
                h = (_b - _r) / d + 2;
            }
            else
            {
                h = (_r - _g) / d + 4;
            }
            h /= 6;
        }

        private static double HueToRgb(double p, double q, double t)
        {
            if (t < 0) t += 1;
            if (t > 1) t -= 1;
            if (t < 1.0 / 6) return p + (q - p) * 6 * t;
            if (t < 0.5) return q;
            if (t < 2.0 / 3) return p + (q - p) * (2.0 / 3 - t) * 6;
            return p;
        }

        private static double Clamp(double v)
        {
            return Math.Min(1, Math.Max(0, v));
        }

        private static int ToByte(double v)
        {
            return (int)Math.Round(v * 255);
        }

        #endregion
    }

    #endregion

    #region Geometry

    public struct Thickness : IEquatable<Thickness>
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize)
        {
        }

        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public static implicit operator Thickness(double uniformSize)
        {
            return new Thickness(uniformSize);
        }

        public bool Equals(Thickness other)
        {
            return Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom;
        }

        public override bool Equals(object obj)
        {
            return obj is Thickness && Equals((Thickness)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Left, Top, Right, Bottom);
        }

        public static bool operator ==(Thickness a, Thickness b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Thickness a, Thickness b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", Left, Top, Right, Bottom);
        }
    }

    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public enum GridUnitType
    {
        Absolute,
        Star,
        Auto
    }

    public struct GridLength
    {
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);

        public GridLength(double value) : this(value, GridUnitType.Absolute)
        {
        }

        public GridLength(double value, GridUnitType type)
        {
            // A negative or NaN value is kept here, while Xamarin.Forms throws ArgumentException
            // for it.
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
        public bool IsAbsolute { get { return GridUnitType == GridUnitType.Absolute; } }
        public bool IsAuto { get { return GridUnitType == GridUnitType.Auto; } }
        public bool IsStar { get { return GridUnitType == GridUnitType.Star; } }

        public static implicit operator GridLength(double absoluteValue)
        {
            return new GridLength(absoluteValue);
        }

        public override string ToString()
        {
            return IsAuto ? "Auto" : IsStar ? Value.ToString(CultureInfo.InvariantCulture) + "*" : Value.ToString(CultureInfo.InvariantCulture);
        }
    }

    public enum LayoutAlignment
    {
        Start,
        Center,
        End,
        Fill
    }

    public struct LayoutOptions
    {
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);

        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment;
            Expands = expands;
        }

        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
    }

    /// <summary>
    /// A FlexLayout basis: Auto, an absolute length or a fraction (XAML "20%").
    /// </summary>
    public struct FlexBasis
    {
        public static readonly FlexBasis Auto = new FlexBasis(-1, false, true);

        private FlexBasis(float length, bool isRelative, bool isAuto)
        {
            // No range check: Xamarin.Forms throws ArgumentOutOfRangeException for a negative
            // length or a relative length above 1.
            Length = length;
            IsRelative = isRelative;
            IsAuto = isAuto;
        }

        public FlexBasis(float length, bool isRelative = false) : this(length, isRelative, false)
        {
        }

        public float Length { get; private set; }
        public bool IsRelative { get; private set; }
        public bool IsAuto { get; private set; }

        public static implicit operator FlexBasis(float length)
        {
            return new FlexBasis(length);
        }
    }

    #endregion

    #region Enums

    public enum TextAlignment
    {
        Start,
        Center,
        End
    }

    public enum LineBreakMode
    {
        NoWrap,
        WordWrap,
        CharacterWrap,
        TailTruncation
    }

    [Flags]
    public enum TextDecorations
    {
        None = 0,
        Underline = 1
    }

    [Flags]
    public enum FontAttributes
    {
        None = 0,
        /// <summary>
        /// Xamarin.Forms also defines Italic = 2, which is absent here.
        /// </summary>
        Bold = 1
    }

    public enum NamedSize
    {
        /// <summary>
        /// Only Medium exists and its value is 0, while Xamarin.Forms defines Default, Micro,
        /// Small, Medium and Large, with Medium = 3.
        /// </summary>
        Medium
    }

    public enum StackOrientation
    {
        Vertical,
        Horizontal
    }

    public enum ScrollOrientation
    {
        Vertical,
        Horizontal,
        Both,
        Neither
    }

    public enum ReturnType
    {
        Default,
        Done,
        Go,
        Next,
        Search,
        Send
    }

    public enum Aspect
    {
        AspectFit,
        Fill
    }

    public enum SelectionMode
    {
        None,
        Single,
        Multiple
    }

    public enum ListViewSelectionMode
    {
        None,
        Single
    }

    public enum ItemsLayoutOrientation
    {
        Vertical,
        Horizontal
    }

    public enum FlexDirection
    {
        Row,
        RowReverse,
        Column,
        ColumnReverse
    }

    public enum FlexJustify
    {
        Start = 1,
        Center,
        End,
        SpaceBetween,
        SpaceAround,
        SpaceEvenly
    }

    public enum FlexAlignItems
    {
        Stretch,
        Center,
        Start,
        End
    }

    [Flags]
    public enum AbsoluteLayoutFlags
    {
        None = 0,
        PositionProportional = 3
    }

    #endregion

    #region Keyboard and images

    /// <summary>
    /// The kind of soft keyboard of an entry.
    /// </summary>
    public class Keyboard
    {
        private readonly string _name;

        private Keyboard(string name)
        {
            _name = name;
        }

        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Text { get; } = new Keyboard("Text");
        public static Keyboard Numeric { get; } = new Keyboard("Numeric");
        public static Keyboard Email { get; } = new Keyboard("Email");
        public static Keyboard Telephone { get; } = new Keyboard("Telephone");

        public override string ToString()
        {
            return _name;
        }
    }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file)
        {
            return new FileImageSource { File = file };
        }

        public static implicit operator ImageSource(string source)
        {
            // Every string becomes a file source here, whereas Xamarin.Forms turns an absolute
            // non-file URI into a UriImageSource.
            return source == null ? null : FromFile(source);
        }
    }

    public sealed class FileImageSource : ImageSource
    {
        public static readonly BindableProperty FileProperty = BindableProperty.Create("File", typeof(string), typeof(FileImageSource), null);

        public string File
        {
            get { return (string)GetValue(FileProperty); }
            set { SetValue(FileProperty, value); }
        }

        public static implicit operator FileImageSource(string file)
        {
            return file == null ? null : new FileImageSource { File = file };
        }

        public static implicit operator string(FileImageSource file)
        {
            return file?.File;
        }

        public override string ToString()
        {
            // Returns the bare file name, while Xamarin.Forms prefixes it with "File: ".
            return File;
        }
    }

    #endregion
}
