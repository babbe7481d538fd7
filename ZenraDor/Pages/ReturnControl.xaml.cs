/*
 * Code-behind for a compiled XAML page that passes its view model to the base constructor, then
 * gives that view model the page's manual input entry.
 */
using ZenraDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenraDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReturnControl
    {
        public ReturnControl(ReturnControlViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            // This must run after InitializeComponent, which creates inputItemEntry; before that
            // call the field is null.
            ViewModel.ManualInputEntry = inputItemEntry;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
