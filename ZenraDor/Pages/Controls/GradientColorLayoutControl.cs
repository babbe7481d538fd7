using Xamarin.Forms;

namespace ZenraDor.Pages.Controls
{
    /// <summary>
    /// Disposition flexible au fond en dégradé de couleurs et aux coins arrondis
    /// </summary>
    public class GradientColorLayoutControl : FlexLayout
    {
        #region Bindable properties

        /// <summary>
        /// Both gradient colors default to Color.Default until they are set.
        /// </summary>
        public static readonly BindableProperty StartGradientColorProperty = BindableProperty.Create(nameof(StartGradientColor), typeof(Color), typeof(GradientColorLayoutControl), Color.Default);

        public static readonly BindableProperty EndGradientColorProperty = BindableProperty.Create(nameof(EndGradientColor), typeof(Color), typeof(GradientColorLayoutControl), Color.Default);

        /// <summary>
        /// The default is 0.0, meaning square corners. It must be a double literal because the
        /// property type is double; an int 0 would be rejected when the property is registered.
        /// </summary>
        public static readonly BindableProperty CustomCornerRadiusProperty = BindableProperty.Create(nameof(CustomCornerRadius), typeof(double), typeof(GradientColorLayoutControl), 0.0);

        #endregion

        #region Properties

        /// <summary>
        /// Couleur de début du dégradé
        /// </summary>
        public Color StartGradientColor
        {
            get { return (Color)GetValue(StartGradientColorProperty); }
            set { SetValue(StartGradientColorProperty, value); }
        }

        /// <summary>
        /// Couleur de fin du dégradé
        /// </summary>
        public Color EndGradientColor
        {
            get { return (Color)GetValue(EndGradientColorProperty); }
            set { SetValue(EndGradientColorProperty, value); }
        }

        /// <summary>
        /// Rayon des coins
        /// </summary>
        public double CustomCornerRadius
        {
            // Read through the bindable store so that a value set from XAML or a binding is
            // returned.
            get { return (double)GetValue(CustomCornerRadiusProperty); }
            set { SetValue(CustomCornerRadiusProperty, value); }
        }

        #endregion
    }
}
