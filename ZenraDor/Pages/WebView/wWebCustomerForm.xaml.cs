/*
 * A Xamarin.Forms content page built entirely from its compiled XAML, with no added behavior.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenraDor.Pages.WebView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class wWebCustomerForm : ContentPage
    {
        public wWebCustomerForm()
        {
            // Loads the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
