/*
 * Code-behind with no logic of its own: the caller supplies a WaitingLineMenuViewModel, handed to
 * the base page before its controls exist.
 */
using Xamarin.Forms.Xaml;
using ZenraDor.ViewModels;

namespace ZenraDor.Pages
{
    /// <summary>
    /// Menu principal du mode file d'attente.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitingLineMenu : ViewModelContentPage<WaitingLineMenuViewModel>
    {
        #region Constructor

        public WaitingLineMenu(WaitingLineMenuViewModel viewModel) : base(viewModel)
        {
            // Builds the compiled XAML controls.
            InitializeComponent();
        }

        #endregion
    }
}
