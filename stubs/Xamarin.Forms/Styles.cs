// Stand-in for Xamarin.Forms (not available here): styles, visual states, resource dictionaries and
// OnPlatform. They are kept as the XAML gives them; nothing is drawn, so they have no effect.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms
{
    #region Styles

    [ContentProperty("Value")]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        internal Style()
        {
        }

        public Style(Type targetType)
        {
            TargetType = targetType;
        }

        public Type TargetType { get; internal set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    public class ResourceDictionary : Dictionary<string, object>
    {
        /// <summary>
        /// Adds an implicit style (keyed by its target type's full name).
        /// </summary>
        public void Add(Style style)
        {
            this[style.TargetType.FullName] = style;
        }
    }

    #endregion

    #region Visual states

    public static class VisualStateManager
    {
        public static readonly BindableProperty VisualStateGroupsProperty = BindableProperty.CreateAttached("VisualStateGroups", typeof(VisualStateGroupList), typeof(VisualElement), null);

        public static VisualStateGroupList GetVisualStateGroups(VisualElement visualElement) { return (VisualStateGroupList)visualElement.GetValue(VisualStateGroupsProperty); }
        public static void SetVisualStateGroups(VisualElement visualElement, VisualStateGroupList value) { visualElement.SetValue(VisualStateGroupsProperty, value); }
    }

    public class VisualStateGroupList : List<VisualStateGroup>
    {
    }

    [ContentProperty("States")]
    public sealed class VisualStateGroup
    {
        public string Name { get; set; }
        public IList<VisualState> States { get; } = new List<VisualState>();
    }

    [ContentProperty("Setters")]
    public sealed class VisualState
    {
        public string Name { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    #endregion

    #region OnPlatform

    /// <summary>
    /// A value per platform; the XAML loader takes the Android one.
    /// </summary>
    [ContentProperty("Platforms")]
    public class OnPlatform<T>
    {
        public T Android { get; set; }
        public T iOS { get; set; }
        public T WinPhone { get; set; }
        public T Default { get; set; }
        public IList<On> Platforms { get; } = new List<On>();

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            foreach (var on in onPlatform.Platforms)
            {
                if (on.Platform != null && on.Platform.Contains(Device.RuntimePlatform))
                {
                    return (T)Internals.TypeConversion.ConvertTo(on.Value, typeof(T));
                }
            }
            // An unset Android value of a value type is its default (0 for a double), never null,
            // so Default is not used here; Xamarin.Forms tracks whether Android was set and falls
            // back to Default when it was not.
            return onPlatform.Android != null ? onPlatform.Android : onPlatform.Default;
        }
    }

    [ContentProperty("Value")]
    public sealed class On
    {
        public IList<string> Platform { get; set; }
        public object Value { get; set; }
    }

    #endregion
}
