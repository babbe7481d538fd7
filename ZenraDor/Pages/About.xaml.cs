/*
 * Loads the About page's compiled XAML, hands the supplied AboutViewModel to the base page, then
 * hides the navigation bar.
 */
using ZenraDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenraDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class About : ViewModelContentPage<AboutViewModel>
    {
        public About(AboutViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();

            ShowNavigationBar = false;
        }
    }
}
