/*
 * Builds the page from XAML, then hands the view model this page's input entry control.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenraDor.ViewModels;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace ZenraDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Caretaking : ViewModelContentPage<CaretakingViewModel>
    {
        public Caretaking(CaretakingViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();

            // Must follow InitializeComponent, which assigns the XAML-named inputItemEntry field;
            // before that call it is null.
            ViewModel.ManualInputEntry = inputItemEntry;
        }
    }
}
