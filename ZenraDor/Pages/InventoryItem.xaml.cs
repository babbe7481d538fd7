/*
 * Builds the inventory item page around a given view model and gives that view model the page's
 * manual input entry.
 */
using ZenraDor.Pages.Behaviors;
using ZenraDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenraDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryItem
    {
        public InventoryItem(InventoryItemViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates inputItemEntry; any earlier, the field
            // would still be null.
            ViewModel.ManualInputEntry = inputItemEntry;
        }
    }
}
