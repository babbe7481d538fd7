/*
 * Drives the toolbar command of view models that can run offline. With no connection, a tap tries
 * to reconnect to the previous target and reports the result in a toast. With a connection, a tap
 * asks whether the association can be changed and, if it can, asks the navigator to open the
 * change screen. The command's can-execute callback allows a tap only when a helper exists and a
 * connection either exists or is possible. The two-argument constructor also routes the connection
 * service's property changes to HandleEvent.
 */
using Acr.UserDialogs;
using ZenraDor.Controllers;
using ZenraDor.Entities.Common;
using ZenraDor.Platform.Common.Connection;
using System;
using Xamarin.Forms;

namespace ZenraDor.ViewModels
{
    //*****************************************************************************
    /// <summary>
    /// Menu de connexion abstraite
    /// </summary>
    public abstract class ConnectionClientViewModel : OffLineMenuViewModel
    {
        #region Constructors
        /// <summary>
        /// This constructor does not subscribe to connection-service changes, so instances built
        /// with it never receive them through HandleEvent.
        /// </summary>
        public ConnectionClientViewModel(INavigationMediator navigationItem) : base(navigationItem) { }
        public ConnectionClientViewModel(INavigationMediator navigationItem, IConnectionService connService) : base(navigationItem, connService)
        {
            // Nothing in this class unsubscribes, so the service holds a reference to this view
            // model for as long as the service lives.
            connService.PropertyChanged += HandleEvent;
        }
        #endregion

        #region Override

        protected override void BindCommands()
        {
            // Base bindings run first, so assigning OnToolbarTapedCmd afterwards replaces any
            // command the base put on the same property.
            base.BindCommands();

            OnToolbarTapedCmd = new Command(async () =>
            {
                // On se connecte si le client n'est pas connecté, sinon on propose de changer de magasin
                if (!connHelper.IsConnected())
                {
                    UserDialogs.Instance.ShowLoading("Connexion en cours ...");
                    // The result carries a connected flag and a message, and the message is shown
                    // only when the connection failed.
                    var connectionResult = await connHelper.TryConnectionToPreviousAsync();
                    // On teste si la connexion c'est bien passé
                    UserDialogs.Instance.HideLoading();
                    if (connectionResult.isConnected)
                    {
                        DisplayInfoToaster("Connexion réussi");
                    }
                    else
                    {
                        DisplayErrorToaster(connectionResult.message);
                    }
                }
                else
                {
                    UserDialogs.Instance.ShowLoading("Demande en cours ...");
                    // The result separates a failed call, shown as an error with its message, from
                    // a successful call that found nothing to change, shown as a warning.
                    var connectionResult = await connHelper.IsConnectionChangeableAsync();
                    UserDialogs.Instance.HideLoading();
                    if (connectionResult.isCallEllevikOK)
                    {
                        if (connectionResult.isChanged)
                        {
                            // No payload is sent with this navigation.
                            await Navigator.NotifyNavigation(NavigationCommand.ChangeMagAssociation, null);
                        }
                        else
                        {
                            DisplayWarningToaster("Il n'y a pas d'autres magasin disponible");
                        }
                    }
                    else
                    {
                        DisplayErrorToaster(connectionResult.message);
                    }
                }
            }, () =>
            {
                // The result defaults to false, so a null helper disables the toolbar command.
                bool retValue = false;
                string message = string.Empty;

                if (connHelper != null)
                {
                    // Si on est pas connéecté on retourne si le magasin est atteignable
                    if (!connHelper.IsConnected())
                    {
                        // This predicate toasts each time it finds a connection impossible, and a
                        // Xamarin.Forms Command evaluates it whenever a bound control queries
                        // CanExecute, so the error can appear without a tap.
                        retValue = connHelper.IsConnectionPossible(out message);

                        if (!retValue)
                        {
                            DisplayErrorToaster(message);
                        }
                    }
                    else
                    {
                        // When connected, the command is always executable, and the execute path
                        // then offers the change instead.
                        retValue = true;
                    }
                }

                return retValue;
            });
        }
        #endregion
    }
}
