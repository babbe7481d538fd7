using Xamarin.Forms.Xaml;
using ZenraDor.ViewModels;

namespace ZenraDor.Pages
{
    /// <summary>
    /// Menu secondaire (autres fonctions) du mode Skiman.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenu1 : ViewModelContentPage<MainMenu1ViewModel>
    {
        #region Constructor

        public MainMenu1(MainMenu1ViewModel viewModel) : base(viewModel)
        {
            // Loads the XAML. The view model was already handed to the base page.
            InitializeComponent();
        }

        #endregion
    }
}
