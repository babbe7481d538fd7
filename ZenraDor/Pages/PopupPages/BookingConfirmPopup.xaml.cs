/*
 * Code-behind for a compiled XAML popup whose two constructors both load the markup, one first
 * handing a confirm-popup view model to the CustomPopup base.
 */
namespace ZenraDor.Pages.PopupPages
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Controls;
    using ViewModels.PopupViewModel;

    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class BookingConfirmPopup : CustomPopup
    {
        public BookingConfirmPopup()
        {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// The base constructor runs before this body, so the view model is passed on before
        /// InitializeComponent builds the controls.
        /// </summary>
        public BookingConfirmPopup(BaseConfirmPopupVM popupVM) : 
                base(popupVM)
        {
            this.InitializeComponent();
        }
    }
}
