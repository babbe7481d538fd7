/*
 * Base for menu view models whose ResetData refreshes the toolbar from the current connection
 * state, then the top bar. It can also keep the connection service typed as IConnectionHelper.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using ZenraDor.Controllers;
using ZenraDor.Entities.Common;
using ZenraDor.Platform.Common.Connection;

namespace ZenraDor.ViewModels
{
    public abstract class OffLineMenuViewModel : BaseViewModel
    {
        protected IConnectionHelper connHelper;

        public OffLineMenuViewModel(INavigationMediator navigationItem) : base(navigationItem)
        {

        }

        public OffLineMenuViewModel(INavigationMediator navigationItem, IConnectionService connService) : base(navigationItem, connService)
        {
            // The as cast leaves connHelper null when the service is not an IConnectionHelper; the
            // one-argument constructor never sets it.
            this.connHelper = (connService as IConnectionHelper);
        }

        public override void ResetData()
        {
            base.ResetData();
            UpdtToolbar(this.connService.IsConnected());
            UpdtTopBarPoste();
        }

    }
}
