/*
 * Builds the page from compiled XAML and passes its input entry control to the view model it
 * receives.
 */
using ZenraDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenraDor.Pages.Controls;
using ZenraDor.Pages.Behaviors;

namespace ZenraDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoredListItem : ViewModelContentPage<StoredListItemViewModel>
    {
        public StoredListItem(StoredListItemViewModel viewModel) : base(viewModel)
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, which creates inputItemEntry; before that call the
            // field is still null.
            ViewModel.ManualInputEntry = inputItemEntry;
        }
    }
}
