/*
 * Page built on a DebugReturnCtrlViewModel that hands list item taps to the view model's
 * item-selected command.
 */
using Plugin.Settings;
using ZenraDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenraDor.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DebugReturnCtrl : ViewModelContentPage<DebugReturnCtrlViewModel>
	{
		public DebugReturnCtrl (DebugReturnCtrlViewModel viewModel)
			: base(viewModel)
		{
			InitializeComponent ();
		}

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The command runs only if it is set, the tap carries an item and CanExecute accepts
            // that item, which becomes the command's parameter.
            if (ViewModel.ItemSelectedCmd != null && e.Item != null && ViewModel.ItemSelectedCmd.CanExecute(e.Item))
                ViewModel.ItemSelectedCmd.Execute(e.Item);
        }
    }
}
