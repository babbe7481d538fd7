/*
 * Builds the XAML-defined booking location page and passes its entry control to the view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenraDor.ViewModels;
using ZenraDor.Pages.Controls;

namespace ZenraDor.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BookingLocation : ViewModelContentPage<BookingLocationViewModel>
	{
		public BookingLocation(BookingLocationViewModel viewModel) : base(viewModel)
		{
            InitializeComponent();
            // Must run after InitializeComponent, which creates inputItemEntry.
            ViewModel.ManualInputEntry = inputItemEntry;
		}
	}
}
