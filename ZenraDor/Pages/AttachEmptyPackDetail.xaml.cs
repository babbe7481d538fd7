/*
 * Builds the page's XAML layout, then hands its text entry control to the view model it was given.
 */
using ZenraDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenraDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttachEmptyPackDetail : ViewModelContentPage<AttachEmptyPackDetailViewModel>
    {
        public AttachEmptyPackDetail(AttachEmptyPackDetailViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates inputItemEntry; any earlier, this
            // would assign null.
            ViewModel.ManualInputEntry = inputItemEntry;
        }
    }
}
