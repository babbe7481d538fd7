/*
 * Builds the booking detail page from its XAML and gives the supplied view model a reference to
 * the page's manual input entry.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenraDor.ViewModels;

namespace ZenraDor.Pages
{
    /// <summary>
    /// Page affichant le détail d'une réservation.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingDetails : ViewModelContentPage<BookingDetailsViewModel>
    {
        #region Fields

        #endregion
        #region Constructor
        public BookingDetails(BookingDetailsViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            // This must come after InitializeComponent, which creates inputItemEntry; before that
            // call the field is still null.
            ViewModel.ManualInputEntry = inputItemEntry;
        }
        #endregion
    }
}
