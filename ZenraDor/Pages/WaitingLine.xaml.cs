/*
 * Defines a XAML-compiled page whose constructor passes its waiting-line view model to the generic
 * base page.
 */
namespace ZenraDor.Pages
{
	[global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class WaitingLine : global::ZenraDor.Pages.ViewModelContentPage<global::ZenraDor.ViewModels.WaitingLineViewModel>
	{
		public WaitingLine(global::ZenraDor.ViewModels.WaitingLineViewModel viewModel) : base(viewModel)
		{
			// Builds the controls declared in this page's XAML markup.
			InitializeComponent();
		}
	}
}
