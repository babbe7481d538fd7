/*
 * Builds the page from XAML, then gives its view model the page's manual input entry control.
 */
using ZenraDor.Pages.Controls;
using ZenraDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace ZenraDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExchangePage : ViewModelContentPage<ExchangeViewModel>
    {
        public ExchangePage(ExchangeViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which assigns the named inputItemEntry field.
            ViewModel.ManualInputEntry = inputItemEntry;

        }
    }
}
