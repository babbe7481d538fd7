using ZenraDor.Helpers.Const;
using ZenraDor.Helpers.Device.PlaySoundHelp;
using ZenraDor.Helpers.DTO;
using ZenraDor.Helpers.Map;
using ZenraDor.Helpers.Tools;
using ZenraDor.Models;
using ZenraDor.Models.DataLayer.Service;
using ZenraDor.Models.DataLayer.Service.Logging;
using ZenraDor.Models.DataLayer.Service.Network;
using ZenraDor.Models.DataLayer.Service.Synchronization;
using ZenraDor.Models.DataLayer.Service.Synchronization.HistorySynchronizer;
using ZenraDor.Pages.Menu;
using ZenraDor.ResRefByType;
using ZenraDor.ViewModels;
using ZenraDor.ViewModels.Menu;
using ZenraDor.Models.Database.Repository;
using ZXing.Net.Mobile;
using ZXing.Net.Mobile.Forms;
using ZXing.Mobile;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenraDor.Pages.Maintenance_Syst.Library;
using ZenraDor.ViewModels.Library;
using Splat;
using ZenraDor.Helpers.TableManager;
using ZenraDor.Pages.Controls;
using ZenraDor.Helpers.Command;
using ZenraDor.Helpers.Authorisation;
using ZenraDor.Models.Database;
using ZenraDor.Models.DataLayer.Service.FactoryDataService;
using ZenraDor.Pages.HistorySystem.BookingValidation;

namespace ZenraDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomeCustomer : ViewModelContentPage<WelcomeCustomerViewModel>
    {   
        public WelcomeCustomer(WelcomeCustomerViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
