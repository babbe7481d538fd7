/*
 * Code-behind with no logic of its own: the caller supplies a MainMenuViewModel, which reaches the
 * base page before the layout is built.
 */
using Xamarin.Forms.Xaml;
using ZenraDor.ViewModels;

namespace ZenraDor.Pages
{
    /// <summary>
    /// Menu principal du mode Skiman.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenu : ViewModelContentPage<MainMenuViewModel>
    {
        #region Constructor

        public MainMenu(MainMenuViewModel viewModel) : base(viewModel)
        {
            // Builds the compiled XAML controls.
            InitializeComponent();
        }

        #endregion
    }
}
