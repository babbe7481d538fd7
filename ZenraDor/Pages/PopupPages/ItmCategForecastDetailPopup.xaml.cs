/*
 * Code-behind for a compiled XAML popup that builds its layout from markup, optionally handing a
 * popup view model to the base popup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenraDor.Pages.Controls;

namespace ZenraDor.Pages.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItmCategForecastDetailPopup : CustomPopup
    {
        public ItmCategForecastDetailPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The base constructor receives the view model and runs before InitializeComponent builds
        /// the markup.
        /// </summary>
        public ItmCategForecastDetailPopup(ViewModels.PopupViewModel.BasePopupVM popupVM) : base(popupVM)
        {
            InitializeComponent();
        }
    }
}
