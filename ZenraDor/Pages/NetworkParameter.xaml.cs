using Xamarin.Forms.Xaml;
using ZenraDor.ViewModels;

namespace ZenraDor.Pages
{
    /// <summary>
    /// Page de choix du serveur Ellevik (saisie d'une adresse IP ou recherche sur le réseau).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NetworkParameter : ViewModelContentPage<NetworkParameterViewModel>
    {
        #region Constructor

        public NetworkParameter(NetworkParameterViewModel viewModel) : base(viewModel)
        {
            // Loads the XAML. The view model was already handed to the base page by the
            // constructor.
            InitializeComponent();
        }

        #endregion
    }
}
