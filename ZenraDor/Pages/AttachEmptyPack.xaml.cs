/*
 * Code-behind for a compiled XAML page whose view model is handed to its generic base page.
 */
using ZenraDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenraDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttachEmptyPack : ViewModelContentPage<AttachEmptyPackViewModel>
    {
        public AttachEmptyPack(AttachEmptyPackViewModel viewModel) : base(viewModel)
        {
            // This runs after the base constructor has received the view model, then builds the
            // XAML-defined controls.
            InitializeComponent();
        }
    }
}
