using Xamarin.Forms.Xaml;
using ZenraDor.ViewModels;

namespace ZenraDor.Pages
{
    /// <summary>
    /// Page de choix d'une entité dans une liste (magasins, postes, feuilles de location...).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEntitySelector : ViewModelContentPage<ListeEntitySelectorBaseViewModel>
    {
        #region Constructor

        public ListEntitySelector(ListeEntitySelectorBaseViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Remplace le view model de la page (liste d'un autre type d'entité)
        /// </summary>
        /// <param name="viewModel">Le nouveau view model</param>
        public void SetViewModel<TViewModel>(TViewModel viewModel) where TViewModel : ListeEntitySelectorBaseViewModel
        {
            // Both ViewModel and BindingContext are replaced, so the XAML bindings follow the new
            // list instead of the previous one.
            ViewModel = viewModel;
            BindingContext = ViewModel;
        }

        #endregion
    }
}
