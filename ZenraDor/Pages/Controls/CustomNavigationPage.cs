/*
 * Adds to the Xamarin.Forms navigation page an attached Color property, BarBackground, that any
 * bindable object can carry, with static accessors to read and write it.
 */
using Xamarin.Forms;

namespace ZenraDor.Pages.Controls
{
    public class CustomNavigationPage : NavigationPage
    {
        #region Constructor
        public CustomNavigationPage(Page page) : base(page)
        {
        }

        public CustomNavigationPage() : base()
        {
        }
        #endregion 

        #region Add BarBackground

        /// <summary>
        /// Being attached, the value is stored on each object passed to the accessors, not on this
        /// page, and an object where it was never set reads Color.White.
        /// </summary>
        public static readonly BindableProperty BarBackgroundProperty = BindableProperty.CreateAttached(propertyName: "BarBackground",
                                                                                                        returnType: typeof(Color),
                                                                                                        declaringType: typeof(CustomNavigationPage),
                                                                                                        defaultValue: Color.White,
                                                                                                        defaultBindingMode: BindingMode.OneWay);
        public static Color GetBarBackground(BindableObject view)
        {
            // Casts back to Color, the type the property was registered with.
            return (Color)view.GetValue(BarBackgroundProperty);
        }

        public static void SetBarBackground(BindableObject view, Color value)
        {
            view.SetValue(BarBackgroundProperty, value);
        }
        #endregion
    }
}
