/*
 * Page that binds the supplied view model and hands it the page's city entry and city picker
 * controls, then hides the navigation bar whenever the page appears.
 */
using ZenraDor.Pages.Controls;
using ZenraDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenraDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class wCustomerDetails : ContentPage
    {
        public CustomerDetailsViewModel ViewModel { get; set; }
        public wCustomerDetails(CustomerDetailsViewModel viewModel)
        {
            InitializeComponent();

            ViewModel = viewModel;
            this.BindingContext = ViewModel;

            // Must follow InitializeComponent, which creates the named XAML controls; before it
            // these fields are null.
            ViewModel.CityEntry = this.cityEntry;
            ViewModel.CityPicker = this.cityPicker;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
