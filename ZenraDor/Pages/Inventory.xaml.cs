/*
 * Defines the Xamarin.Forms page for an InventoryViewModel, with its XAML compiled at build time.
 */
namespace ZenraDor.Pages
{
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	using ZenraDor.ViewModels;
    /// <summary>
    /// La page du modèle d'affichage « Inventaire »
    /// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Inventory : ViewModelContentPage<ZenraDor.ViewModels.InventoryViewModel>
	{
		/// <summary>
		/// The base constructor receives the view model before InitializeComponent builds the XAML
		/// controls.
		/// </summary>
		public Inventory (ZenraDor.ViewModels.InventoryViewModel viewModel) : base (viewModel)
		{
			InitializeComponent ();
		}
    }
}
