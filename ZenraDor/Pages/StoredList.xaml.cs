/*
 * Compiled XAML page whose view model is injected through the constructor and passed to the base
 * page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenraDor.ViewModels;

namespace ZenraDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoredList : ViewModelContentPage<StoredListViewModel>
    {
        public StoredList(StoredListViewModel viewModel) : base(viewModel)
        {
            // Builds the XAML-defined controls; the base constructor has already received the view
            // model.
            InitializeComponent();
        }
    }
}
