/*
 * Xamarin.Forms page bound to a PassfeetViewModel that gives the view model direct access to its
 * XAML entry control.
 */
using ZenraDor.ViewModels;
using ZenraDor.Pages.Controls;
using ZenraDor.Pages;

using ZenraDor.Pages.Behaviors;

using Xamarin.Forms;

namespace ZenraDor.Pages
{

    public partial class PassFeetPage : ViewModelContentPage<PassfeetViewModel>
    {
        public PassFeetPage(PassfeetViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            // Runs after InitializeComponent, because inputItemEntry is only assigned by the XAML
            // load and would be null before.
            ViewModel.ManualInputEntry = inputItemEntry;
        }
    }
}
