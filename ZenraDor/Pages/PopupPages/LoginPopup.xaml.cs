/*
 * Code-behind for a compiled XAML popup that builds its layout with or without a confirm-popup
 * view model.
 */
using ZenraDor.ViewModels.PopupViewModel;
using Xamarin.Forms.Xaml;

namespace ZenraDor.Pages.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPopup : Controls.CustomPopup
    {
        public LoginPopup()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The view model goes to the base constructor, which C# runs before InitializeComponent
        /// loads the XAML.
        /// </summary>
        public LoginPopup(BaseConfirmPopupVM popupVM) : base(popupVM)
        {
            InitializeComponent();
        }
    }
}
