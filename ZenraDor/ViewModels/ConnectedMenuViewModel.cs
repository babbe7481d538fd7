/*
 * Base for view models whose screens show the connected menu; each ResetData runs the base reset,
 * then updates the toolbar and the top bar.
 */
using Xamarin.Forms;

using ZenraDor.Entities.Common;
using ZenraDor.Controllers;
using ZenraDor.Platform.Common.Connection;


namespace ZenraDor.ViewModels
{
    public abstract class ConnectedMenuViewModel : BaseViewModel
    {
        #region Constructor
        public ConnectedMenuViewModel(INavigationMediator navigationItem) : base(navigationItem) { }
        public ConnectedMenuViewModel(INavigationMediator navigationItem, IConnectionService connService) : base(navigationItem, connService) { }
        #endregion

        #region Methods
        public override void ResetData()
        {
            base.ResetData();

            UpdtToolbar(true);
            UpdtTopBarPoste();
        }
        #endregion

    }
}
