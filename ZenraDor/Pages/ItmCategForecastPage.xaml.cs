using Xamarin.Forms.Xaml;
using ZenraDor.ViewModels;

namespace ZenraDor.Pages
{
    /// <summary>
    /// Page du planning sur 30 jours de la catégorie et de la taille d'un article.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItmCategForecastPage : ViewModelContentPage<ItmCategForecastViewModel>
    {
        #region Constructor

        public ItmCategForecastPage(ItmCategForecastViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            // This must follow InitializeComponent, since inputItemEntry exists only once the XAML
            // has been loaded.
            ViewModel.ManualInputEntry = inputItemEntry;
        }

        #endregion
    }
}
