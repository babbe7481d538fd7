/*
 * Page code-behind whose constructor passes the supplied view model to the ViewModelContentPage
 * base before loading its XAML layout.
 */
using ZenraDor.ViewModels;
using ZXing.Net.Mobile;
using ZXing.Net.Mobile.Forms;
using ZXing.Mobile;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Splat;
using ZenraDor.Pages.Controls;

namespace ZenraDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomeCustomer : ViewModelContentPage<WelcomeCustomerViewModel>
    {   
        public WelcomeCustomer(WelcomeCustomerViewModel viewModel) : base(viewModel)
        {
            // Builds the controls declared in the page's XAML, which the XamlCompilation attribute
            // compiles at build time.
            InitializeComponent();
        }
    }
}
