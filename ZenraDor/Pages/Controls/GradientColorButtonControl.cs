using Xamarin.Forms;

namespace ZenraDor.Pages.Controls
{
    /// <summary>
    /// Bouton au fond en dégradé de couleurs
    /// </summary>
    public class GradientColorButtonControl : Button
    {
        #region Bindable properties

        /// <summary>
        /// Both gradient colors default to Color.Default until they are set from XAML, a style or a
        /// binding.
        /// </summary>
        public static readonly BindableProperty StartGradientColorsProperty = BindableProperty.Create(nameof(StartGradientColors), typeof(Color), typeof(GradientColorButtonControl), Color.Default);

        public static readonly BindableProperty EndGradientColorsProperty = BindableProperty.Create(nameof(EndGradientColors), typeof(Color), typeof(GradientColorButtonControl), Color.Default);

        #endregion

        #region Properties

        /// <summary>
        /// Couleur de début du dégradé
        /// </summary>
        public Color StartGradientColors
        {
            // Reads through the bindable store so that bindings and styles apply. The name passed
            // to nameof above must stay in line with this property.
            get { return (Color)GetValue(StartGradientColorsProperty); }
            set { SetValue(StartGradientColorsProperty, value); }
        }

        /// <summary>
        /// Couleur de fin du dégradé
        /// </summary>
        public Color EndGradientColors
        {
            get { return (Color)GetValue(EndGradientColorsProperty); }
            set { SetValue(EndGradientColorsProperty, value); }
        }

        #endregion
    }
}
