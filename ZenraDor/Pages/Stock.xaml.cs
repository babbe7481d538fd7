/*
 * Stock page that gives its view model the XAML entry field once the UI is built.
 */
using ZenraDor.Helpers;
using ZenraDor.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenraDor.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Stock : ViewModelContentPage<StockViewModel>
    {
        public Stock (StockViewModel viewModel) : base(viewModel)
		{
			InitializeComponent ();

			// Must follow InitializeComponent, which creates inputItemEntry.
			ViewModel.ManualInputEntry = inputItemEntry;
		}
    }
}
