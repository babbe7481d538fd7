using Xamarin.Forms.Xaml;
using ZenraDor.ViewModels;

namespace ZenraDor.Pages
{
    /// <summary>
    /// Page du pointage de sortie des articles d'une fiche skiman.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutputControl : ViewModelContentPage<OutputControlViewModel>
    {
        #region Constructor

        public OutputControl(OutputControlViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            // This must follow InitializeComponent, since inputItemEntry exists only once the XAML
            // has been loaded.
            ViewModel.ManualInputEntry = inputItemEntry;
        }

        #endregion
    }
}
