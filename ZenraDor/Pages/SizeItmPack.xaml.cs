/*
 * Builds the page's XAML layout and hands the view model its item entry field so the view model
 * can work with it directly.
 */
using ZenraDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenraDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SizeItmPack: ViewModelContentPage<SizeItmPackViewModel>
    {
        public SizeItmPack(SizeItmPackViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();

            // This runs after InitializeComponent, because the named entry field is only created
            // when the XAML loads.
            ViewModel.ManualInputEntry = inputItemEntry;
        }
    }
}
