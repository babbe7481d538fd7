/*
 * Central navigation mediator for a Xamarin.Forms app. It builds the root menu from the current
 * pocket mode, caches every page it creates, and maps each NavigationCommand sent by a view model
 * to a push, pop or reset of those pages. Pages and their view models are built by reflection,
 * with the controller and the shared connection manager as constructor arguments, so each page
 * type is created once and then reused. Many commands first try to reconnect and open their page
 * only once the connection manager reports a connection. The controller also serves as the
 * list-selector client for choosing a shop, and it drives the startup connection, shop association
 * and saler login dialogs. InitializeNavigationAsync must run before any other navigation call,
 * because it sets the navigation page and XamarinNavigator that the rest of the code relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using SQLite;

using ZenraDor.Pages;
using ZenraDor.ViewModels;
using ZenraDor.ViewModels.ListEntitySelectorInterfaces;
using ZenraDor.Entities.NetworkParameters;
using ZenraDor.Interfaces;
using ZenraDor.Helpers;
using ZenraDor.Entities.Magasin;
using ZenraDor.Entities.Common;
using ZenraDor.Platform.Common;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.Pages.Controls;
using Acr.UserDialogs;
using ZXing;
using ZXing.Net.Mobile.Forms;
using ZenraDor.Pages.PopupPages;
using ZenraDor.ViewModels.PopupViewModel;
using ZenraDor.ViewModels.ListEntitySelector;
using ZenraDor.Platform;

namespace ZenraDor.Controllers
{
    /// <summary>
    /// This class handles the logic of the showed pages
    /// </summary>
    public class AppController : INavigationMediator, IListEntitySelectorClient
    {
        /// <summary>
        /// Entities offered to the list selector when this controller is its client.
        /// SetCollectionEntity sets this list and GetCollectionEntity returns it.
        /// </summary>
        private List<Entities.Common.BaseEntity> collectionEntityToChooseFrom;
        /// <summary>
        /// SQLite connection obtained once from the platform ISqlite service and passed to the
        /// stored list and inventory view models.
        /// </summary>
        public readonly SQLiteConnection DbConnector;
        /// <summary>
        /// Shared instance returned by EllevikConnection.GetInstance. It is also passed to every
        /// view model that CreatePage or DisplayListSelector builds.
        /// </summary>
        private EllevikConnection connManager;
        private SalerManager salerManager;
        private PosteManager mposteManager;
        /// <summary>
        /// Target length for camera scans: a UPC-A result is left-padded with zeros up to this many
        /// digits.
        /// </summary>
        public readonly int iNbrDigitEAN13 = 13;

        /// <summary>
        /// Order matters here: the connection manager has to exist before the saler and poste
        /// managers, because both take it as their constructor argument.
        /// </summary>
        public AppController()
        {
            Pages = new List<ContentPage>();

            DbConnector = DependencyService.Get<ISqlite>().GetConnection();

            connManager = EllevikConnection.GetInstance();

            salerManager = new SalerManager(connManager);

            mposteManager = new PosteManager(connManager);
            // Property changes on the poste manager are routed to the connection manager's
            // ListenPosteEvent for the controller's whole lifetime. This subscription is never
            // removed here.
            mposteManager.PropertyChanged += connManager.ListenPosteEvent;
        }

        /// <summary>
        /// Cache of every page built by CreatePage. Lookups compare the exact runtime type, and
        /// pages are only created after GetPage finds none, so each page type has at most one
        /// instance. Pages are never removed from this list.
        /// </summary>
        private List<ContentPage> Pages { get; set; }

        /// <summary>
        /// Navigation of the CustomNavigationPage. It stays null until InitializeNavigationAsync
        /// has built that page.
        /// </summary>
        public INavigation XamarinNavigator { get; set; }

        private Pages.Controls.CustomNavigationPage navigationPage { get; set; }

        /// <summary>
        /// Builds the first menu page for the configured pocket mode, wraps it in a
        /// CustomNavigationPage set as the application's main page, then runs the startup
        /// connection. With PocketMode.None or an unlisted mode, no page is set and no connection
        /// is attempted, so navigationPage and XamarinNavigator stay null.
        /// </summary>
        public async Task InitializeNavigationAsync()
        {
            Page cpNewPage = null;

            // Depending of the Pocket mode, the initial content hasn't the same
            switch(Settings.CurrentMode)
            {
                case PocketMode.Skiman:
                    cpNewPage = GetSkimanMenu();
                    break;

                case PocketMode.WaitingLine:
                    cpNewPage = GetWaintingLineMenu();
                    break;

                // Theoretically unreachable case
                case PocketMode.None:
                    break;
            }

            // cpNewPage is null only for PocketMode.None or a mode the switch does not handle.
            if(cpNewPage != null)
            {
                // Initialization of the Navigation Page (take first page as parameter)
                navigationPage = new Pages.Controls.CustomNavigationPage(cpNewPage);

                // Set to the MainPage
                Xamarin.Forms.Application.Current.MainPage = navigationPage;

                // Must be set before FirstConnectionAsync runs, because that method may push the
                // shop selector through XamarinNavigator and read navigationPage.CurrentPage.
                XamarinNavigator = navigationPage.Navigation;

                await FirstConnectionAsync();
            }
        }

        /// <summary>
        /// Handle the navigation from a page to another, or from a presenter to another
        /// </summary>
        /// <param name="navDirection">The direction of the navigation</param>
        /// <param name="sender">The sender of the navigation command, the viewmodel sending it, if none it's from the appcontroller</param>
        /// <returns></returns>
        #pragma warning disable 1998
        public async Task NotifyNavigation(NavigationCommand navDirection, BaseViewModel sender = null)
        #pragma warning restore 1998
        {
            // Each case opens or resets one screen. Cases that need the server share one pattern:
            // if not connected, TryConnectionProcess tries the previous connection and shows a
            // toast on failure; IsConnected is then checked again, and the page opens only if it
            // now succeeds. DisplayPage returns null when the page is already on top, which is why
            // every result is null-checked before its view model is used.
            switch (navDirection)
            {
                // Navigate back
                case NavigationCommand.GoBack:
                    await NavigateBackward(sender);
                    break;

                // Navigate forward
                case NavigationCommand.GoNext:
                    await NavigateForward(sender);
                    break;

                // Back to the main screen (MainMenu)
                case NavigationCommand.MainScreen:
                    // Drops every page above the root menu, without the loader that
                    // RemovePageToMainScreenAsync shows.
                    await XamarinNavigator.PopToRootAsync();
                    break;

                // Go to Network parameter page
                case NavigationCommand.NetworkParameter:
                    var cpNetworkParameterPage = await DisplayPage<NetworkParameter, NetworkParameterViewModel>();
                    if (cpNetworkParameterPage != null)
                    {
                        // Network settings need no connection, so this page opens even when
                        // offline. Its view model is reset on each visit because the page instance
                        // is reused.
                        cpNetworkParameterPage.ViewModel.ResetData();
                    }
                    break;

                // Go to the polyvalent screen for the customer welcoming and booking treatment
                case NavigationCommand.WelcomeCustomer:
                    // Example: when offline, one reconnection attempt is made. If it fails, its
                    // toast is shown and this case ends without opening any page.
                    if (!connManager.IsConnected())
                    {
                        await TryConnectionProcess();
                    }

                    if (connManager.IsConnected())
                    {
                        var cpWelcomeCustomerPage = await DisplayPage<WelcomeCustomer, WelcomeCustomerViewModel>();

                        if (cpWelcomeCustomerPage != null)
                        {
                            // Inialize the view
                            cpWelcomeCustomerPage.ViewModel.ResetData();

                            // Check if there is a pending input that has been scanned, and give the item code to the current vm
                            if (sender != null && sender is MainMenuViewModel)
                            {
                                MainMenuViewModel mainMenuSenderVM = sender as MainMenuViewModel;

                                if (mainMenuSenderVM != null && !string.IsNullOrEmpty(mainMenuSenderVM.LastScannedString))
                                {
                                    cpWelcomeCustomerPage.ViewModel.InputItemCodeComittedCmd.Execute(mainMenuSenderVM.LastScannedString);
                                    // Clearing the sender's value stops the same scan from being
                                    // replayed the next time this command is sent from the menu.
                                    mainMenuSenderVM.LastScannedString = string.Empty;
                                }
                            }
                            else if (sender is MainMenu1ViewModel mainMenu1SenderVM && !string.IsNullOrEmpty(mainMenu1SenderVM.LastScannedString))
                            {
                                // Same hand-off of a pending scan for the alternative main menu
                                // view model. It is only reached when the sender is not a
                                // MainMenuViewModel.
                                cpWelcomeCustomerPage.ViewModel.InputItemCodeComittedCmd.Execute(mainMenu1SenderVM.LastScannedString);
                                mainMenu1SenderVM.LastScannedString = string.Empty;
                            }
                        }
                    }
                    break;

                // Go to the output control page
                case NavigationCommand.OutputControl:
                    if (!connManager.IsConnected())
                    {
                        await TryConnectionProcess();
                    }

                    if (connManager.IsConnected())
                    {
                        var cpOutputControlPage = await DisplayPage<OutputControl, OutputControlViewModel>();

                        if (cpOutputControlPage != null)
                        {
                            // Inialize the view
                            cpOutputControlPage.ViewModel.ResetData();

                            // Check if there is a pending input that has been scanned, and give the item code to the current vm
                            if (sender != null && sender is MainMenuViewModel)
                            {
                                MainMenuViewModel senderVM = sender as MainMenuViewModel;

                                if (senderVM != null && !string.IsNullOrEmpty(senderVM.LastScannedString))
                                {
                                    // Here the pending scan goes to ControlItemCmd, so the code is
                                    // checked as soon as the output control page opens.
                                    cpOutputControlPage.ViewModel.ControlItemCmd.Execute(senderVM.LastScannedString);
                                    senderVM.LastScannedString = string.Empty;
                                }
                            }
                            else if (sender is MainMenu1ViewModel mainMenu1SenderVM && !string.IsNullOrEmpty(mainMenu1SenderVM.LastScannedString))
                            {
                                cpOutputControlPage.ViewModel.ControlItemCmd.Execute(mainMenu1SenderVM.LastScannedString);
                                mainMenu1SenderVM.LastScannedString = string.Empty;
                            }
                        }
                    }
                    break;

                // Display the stock page
                case NavigationCommand.Stock:
                    if (!connManager.IsConnected())
                    {
                        await TryConnectionProcess();
                    }

                    if (connManager.IsConnected())
                    {
                        // The stock page is created through the single-argument CreatePage
                        // overload, which passes only this controller to its constructor.
                        await DisplayPage<wStock>();
                    }
                    break;

                // Display the return control page
                case NavigationCommand.ReturnControl:
                    if (!connManager.IsConnected())
                    {
                        await TryConnectionProcess();
                    }

                    if (connManager.IsConnected())
                    {
                        await DisplayReturnControl();
                    }
                    break;

                // Display the exchange page
                case NavigationCommand.Exchange:
                    if (!connManager.IsConnected())
                    {
                        await TryConnectionProcess();
                    }

                    if (connManager.IsConnected())
                    {
                        await DisplayExchange();
                    }
                    break;

                // Display the about pafe
                case NavigationCommand.About:
                    var cpAboutPage = await DisplayPage<About, AboutViewModel>();
                    // The about page opens without a connection check and receives the server
                    // device code from the connection manager. The null-conditional skips
                    // initialisation when the page was already on top.
                    cpAboutPage?.ViewModel.InitializeData(connManager.GetServerDeviceCode());
                    break;

                // Displayt the Queue In / Out page
                case NavigationCommand.OutWaitingLine:
                    if (!connManager.IsConnected())
                    {
                        await TryConnectionProcess();
                    }

                    if (connManager.IsConnected())
                    {
                        // Both waiting-line commands share one WaitingLine page. The mode is set
                        // before ResetData on every visit, because the reused page may still hold
                        // the other mode from an earlier visit.
                        var cpWaintingLinePage = await DisplayPage<WaitingLine, WaitingLineViewModel>();

                        if(cpWaintingLinePage != null)
                        {
                            // Start with OUT mode
                            cpWaintingLinePage.ViewModel.UpdateMode(Entities.WaitingLine.WaitingLineMode.Out);
                            cpWaintingLinePage.ViewModel.ResetData();
                        }
                    }
                    break;

                // Displayt the Queue In / Out page
                case NavigationCommand.InWaitingLine:
                    if (!connManager.IsConnected())
                    {
                        await TryConnectionProcess();
                    }

                    if (connManager.IsConnected())
                    {
                        var cpWaintingLinePage = await DisplayPage<WaitingLine, WaitingLineViewModel>();

                        if (cpWaintingLinePage != null)
                        {
                            // Start with IN mode
                            cpWaintingLinePage.ViewModel.UpdateMode(Entities.WaitingLine.WaitingLineMode.In);
                            cpWaintingLinePage.ViewModel.ResetData();
                        }
                    }
                    break;

                // Doesnt bind or unbind elements
                case NavigationCommand.PopupCameraPage:
                    // The camera popup is pushed without being awaited. The scan result reaches
                    // the sender later, through OnReadCamera.
                    DisplayCameraPopup(sender);
                    break;

                // Configured List management
                case NavigationCommand.List:
                    var cpStoredListPage = await DisplayPage<StoredList, StoredListViewModel>();

                    if (cpStoredListPage != null)
                    {
                        // Stored lists open without a connection check. The view model receives
                        // the local database, the last shop code and the server id.
                        cpStoredListPage.ViewModel.InitializeData(DbConnector, connManager.GetLastCodeMag(), connManager.GetServerId());
                    }
                    break;

                case NavigationCommand.Inventory:
                    var cpInventoryPage = await DisplayPage<Inventory, InventoryViewModel>();

                    if (cpInventoryPage != null)
                    {
                        cpInventoryPage.ViewModel.InitializeData(DbConnector, connManager.GetLastCodeMag(),connManager.GetServerId());
                        // Inventories are loaded only after InitializeData, so the view model
                        // already has its database and identifiers when LoadInventoriesCmd runs.
                        cpInventoryPage.ViewModel.LoadInventoriesCmd.Execute(null);
                    }
                    break;

                // Displays the selector with dynamic type given by sender
                case NavigationCommand.ListEntitySelector:
                    // Check if the origin call implement the interface ILIstENtitySelectorClient
                    var sourceClient = sender as IListEntitySelectorClient;

                    // Check the origin call derives from IListEntitySelectorClient
                    if (sourceClient != null)
                    {
                        // One ListEntitySelector page is reused with a view model type picked from
                        // the sender's type: exchange sheets, shops, items, or the generic
                        // selector for any other client.
                        ListEntitySelector listEntitySelector = null;

                        // Show an exchange list
                        if (sourceClient is ExchangeViewModel)
                        {
                            listEntitySelector = await DisplayListSelector<ListEntitySelectorSheetsViewModel>();
                        }
                        else if (sourceClient is NetworkParameterViewModel)
                        {
                            listEntitySelector = await DisplayListSelector<ListeEntitySelectorShopsViewModel>();
                        }
                        else if (sourceClient is InventoryItemViewModel)
                        {
                            listEntitySelector = await DisplayListSelector<ListEntitySelectorItmsViewModel>();
                        }
                        else
                        {
                            listEntitySelector = await DisplayListSelector<ListEntitySelectorViewModel>();
                        }

                        if (listEntitySelector != null)
                        {
                            // ResetData runs before SetClient, so the client that supplies and
                            // receives the entities is attached to a cleared view model.
                            listEntitySelector.ViewModel.ResetData();
                            listEntitySelector.ViewModel.SetClient(sourceClient);
                        }
                    }
                    else
                    {
                        // A sender that does not implement IListEntitySelectorClient gets this
                        // error toast instead of a selector.
                        BaseViewModel.DisplayErrorToaster("Impossible de lancer la fenêtre de sélection, l'appelant n'hérite pas de la bonne interface", ErrorToaster.LENGTH_SHORT);
                    }
                    break;

                // Navigate to change shop page
                case NavigationCommand.ChangeMagAssociation:
                    // Changing shop first returns to the root menu, then asks the server at the
                    // last known address for its shop list.
                    List<MagasinEntity> lMags = null;
                    string sErrorMag = string.Empty;

                    // Navigate back to the main screen
                    await RemovePageToMainScreenAsync();

                    Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Demande de magasin en cours ...");
                    // Get the available shops
                    (lMags, sErrorMag) = await connManager.GetLstMagasinAsync(connManager.GetLastAddr());
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();

                    // A null list means the request failed, and sErrorMag holds the reason.
                    // Example: 3 shops open the selector, while 1 or 0 shops show the single-shop
                    // error toast, since a switch needs at least two shops.
                    if (lMags != null)
                    {
                        // At least to produce the swap process
                        if(lMags.Count > 1)
                        {
                            // Display a list of magasin to choose
                            await DisplayChangeMagsPageAsync(lMags);
                        }
                        else
                        {
                            BaseViewModel.DisplayErrorToaster("Impossible de changer de magasin puisqu'il n'y en a qu'un seul de disponible", ErrorToaster.LENGTH_SHORT);
                        }
                    }
                    else
                    {
                        BaseViewModel.DisplayErrorToaster(sErrorMag, ErrorToaster.LENGTH_SHORT);
                    }
                    break;

                // Go to Booking Location page
                case NavigationCommand.BookingLocation:
                    if (!connManager.IsConnected())
                    {
                        await TryConnectionProcess();
                    }

                    if (connManager.IsConnected())
                    {
                        var cpBookingLocationPage = await DisplayPage<BookingLocation, BookingLocationViewModel>();

                        if(cpBookingLocationPage != null)
                        {
                            // Re init the view
                            cpBookingLocationPage.ViewModel.ResetData();
                        }
                    }
                    break;

                // Go to the polyvalent screen for the main menu
                case NavigationCommand.MainMenu1:
                    var cpMainMenu = await DisplayPage<MainMenu1, MainMenu1ViewModel>();

                    if (cpMainMenu != null)
                    {
                        // Restart data
                        cpMainMenu.ViewModel.ResetData();

                        // The raw central type value is cast to EnumMagasinTypeCentrale. Only
                        // Caisse turns the pass feet entry on, and nothing in this case turns it
                        // off.
                        if ((EnumMagasinTypeCentrale)connManager.GetCenraleMagasin() == EnumMagasinTypeCentrale.Caisse)
                        {
                            // Display the pass feet only for this shop type
                            cpMainMenu.ViewModel.IsPassFeetVisible = true;
                        }
                    }
                    break;

                // Go to the size itm page for pack
                case NavigationCommand.SizeItmPack:
                    if (!connManager.IsConnected())
                    {
                        await TryConnectionProcess();
                    }

                    if (connManager.IsConnected())
                    {
                        var cpSizeItmPackPage = await DisplayPage<SizeItmPack, SizeItmPackViewModel> ();
                        cpSizeItmPackPage?.ViewModel.ResetData();
                    }
                    break;

                /// Point 18 de la documentation fonctionnelle Gestion des magasins
                case NavigationCommand.Caretaking:
                    if (!connManager.IsConnected())
                    {
                        await TryConnectionProcess();
                    }

                    if (connManager.IsConnected())
                    {
                        var cpCaretakingPage = await DisplayPage<Caretaking, CaretakingViewModel>();

                        if (cpCaretakingPage != null)
                        {
                            // Restart data
                            cpCaretakingPage.ViewModel.ResetData();
                        }
                    }
                    break;

                case NavigationCommand.AttachEmptyPack:
                    if (!connManager.IsConnected())
                    {
                        await TryConnectionProcess();
                    }

                    if (connManager.IsConnected())
                    {
                        var cpAttachEmptyPackPage = await DisplayPage<AttachEmptyPack, AttachEmptyPackViewModel>();

                        if (cpAttachEmptyPackPage != null)
                        {
                            // InitFunctionnalityAsync decides whether the feature can run. On
                            // false, the page just pushed is dropped by popping back to the root
                            // menu. Otherwise, rent sheets with an empty pack are loaded when that
                            // command exists.
                            if(await cpAttachEmptyPackPage.ViewModel.InitFunctionnalityAsync())
                            {
                                if (cpAttachEmptyPackPage.ViewModel.LoadRentSheetWithEmptyPackCmd != null)
                                {
                                    cpAttachEmptyPackPage.ViewModel.LoadRentSheetWithEmptyPackCmd.Execute(null);
                                }
                            }
                            else
                            {
                                await RemovePageToMainScreenAsync();
                            }
                        }
                    }
                    break;

                case NavigationCommand.ChangeSalerAssociation:
                    // ResetAssoToSaler returns a status code with a message. Code 1 shows the
                    // message as an info toast, 0 shows it in a blocking alert, and any other
                    // value falls through to the saler login popup.
                    var resultOfSalRes = 0;
                    string sErrorMessageRes = "";

                    Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Association avec vendeur en cours ...");
                    (resultOfSalRes, sErrorMessageRes) = await salerManager.ResetAssoToSaler();
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();

                    if (resultOfSalRes == 1)
                    {
                        BaseViewModel.DisplayInfoToaster(sErrorMessageRes, ErrorToaster.LENGTH_SHORT);
                    }
                    else if (resultOfSalRes == 0)
                    {
                        AlertConfig configAssoSalerFailed = new AlertConfig
                        {
                            Title = "Attention",
                            Message = sErrorMessageRes,
                            OkText = "OK"
                        };

                        await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(configAssoSalerFailed);
                    }
                    else
                    {
                        // Try to get the associated Saler
                        await TryToAsssociateSalerAsync();
                    }
                    break;

                // Possibility to share an passfeet
                case NavigationCommand.PassFeet:
                    if (!connManager.IsConnected())
                    {
                        await TryConnectionProcess();
                    }

                    if (connManager.IsConnected())
                    {
                        var cpPassFeet = await DisplayPage<PassFeetPage, PassfeetViewModel>();
                        if(cpPassFeet != null)
                        {
                            cpPassFeet.ViewModel.ResetData();
                        }                        
                    }
                    break;

                // Page dédié à la gestion de poste
                case NavigationCommand.PosteAssociation:
                    if (!connManager.IsConnected())
                    {
                        await TryConnectionProcess();
                    }

                    if (connManager.IsConnected())
                    {
                        var _Resp = enumPosteState.Error;
                        var _sMsg = string.Empty;

                        Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Demande de poste en cours ...");
                        (_Resp, _sMsg) = await mposteManager.TryAssoOrGtLstAsync();
                        Acr.UserDialogs.UserDialogs.Instance.HideLoading();

                        // TryAssoOrGtLstAsync either associates a poste directly or returns Liste.
                        // For Liste, a poste selector opens with the poste manager as its client,
                        // not this controller.
                        if (_Resp == ZenraDor.Platform.Common.enumPosteState.Liste)
                        {
                            // Get the action to independent logic
                            var cpListEntitySelectorPoste = await DisplayListSelector<ListEntitySelectorPostesViewModel>();
                            if (cpListEntitySelectorPoste != null)
                            {
                                cpListEntitySelectorPoste.ViewModel.ResetData();
                                cpListEntitySelectorPoste.ViewModel.SetClient(mposteManager);
                            }
                        }
                        else if (_Resp == enumPosteState.Associated)
                        {
                            // Tell if it's well associated
                            BaseViewModel.DisplayInfoToaster(_sMsg, ErrorToaster.LENGTH_SHORT);
                        }
                        else if (_Resp == enumPosteState.Warning)
                        {
                            // Tell if it's well associated
                            BaseViewModel.DisplayWarningToaster(_sMsg, ErrorToaster.LENGTH_SHORT);
                        }
                        else
                        {
                            // Every other state is treated as an error. The returned message is
                            // shown when it is present; otherwise a generic message is shown.
                            if (!string.IsNullOrEmpty(_sMsg))
                            {
                                // Display an error
                                BaseViewModel.DisplayErrorToaster(_sMsg, ErrorToaster.LENGTH_SHORT);
                            }
                            else
                            {
                                BaseViewModel.DisplayErrorToaster("Une erreur s'est produite lors la recupération des postes disponnibles", ErrorToaster.LENGTH_SHORT);
                            }
                        }
                    }
                    else
                    {
                        // Shown when the reconnection failed, in addition to the toast queued by
                        // TryConnectionProcess.
                        BaseViewModel.DisplayErrorToaster("Veuillez vous conneceter à un serveur", ErrorToaster.LENGTH_SHORT);
                    }
                    break;

                // Go to Items Forecat page
                case NavigationCommand.ItmCategForecast:
                    if (!connManager.IsConnected())
                    {
                        await TryConnectionProcess();
                    }

                    if (connManager.IsConnected())
                    {
                        var cpItmCategForecastPage = await DisplayPage<ItmCategForecastPage, ItmCategForecastViewModel>();

                        if (cpItmCategForecastPage != null)
                        {
                            // Restart data
                            cpItmCategForecastPage.ViewModel.ResetData();

                            // Give the article came from the output control page
                            if(sender != null && sender is OutputControlViewModel)
                            {
                                OutputControlViewModel cpOcVM = sender as OutputControlViewModel;

                                // The item code is replayed only when the output control view
                                // model has a selected item with a non-empty code. Senders of
                                // other types just get the reset page.
                                if(cpOcVM != null && cpOcVM.SelectedItem != null && !string.IsNullOrEmpty(cpOcVM.SelectedItem.ItemCode))
                                {
                                    cpItmCategForecastPage.ViewModel.InputItemCodeComittedCmd.Execute(cpOcVM.SelectedItem.ItemCode);
                                }
                                else
                                {
                                    BaseViewModel.DisplayErrorToaster("Impossible d'afficher le planning sur 30jrs pour la même catégorie d'article car il y a des données manquantes", ErrorToaster.LENGTH_SHORT);
                                }
                            }
                        }                        
                    }
                    break;

            }
        }

        /// <summary>
        /// Set the active page as the root of the stack
        /// </summary>
        /// <param name="cpMainPage">The page to become root</param>
        /// <returns></returns>
        void SetAsRootMenu(Page cpMainPage)
        {
            // Inserting before the current root makes cpMainPage the new root and leaves the rest
            // of the stack in place. A null page, or one that is already the root, changes
            // nothing. This relies on navigationPage, so InitializeNavigationAsync must have run.
            if(cpMainPage != null && navigationPage.RootPage != cpMainPage)
            {
                // Tell that the active page will become root
                XamarinNavigator.InsertPageBefore(cpMainPage, navigationPage.RootPage);
            }
        }

        /// <summary>
        /// Display the active page as the root page
        /// </summary>
        /// <param name="cpMainPage">The page to display as root</param>
        /// <returns></returns>
        async Task DisplayRootMenuAsync(Page cpMainPage)
        {
            // Combines SetAsRootMenu with PopToRootAsync, so the given page ends up as the only
            // page on the stack. A null page does nothing.
            if(cpMainPage != null)
            {
                // Set the new page as the root
                SetAsRootMenu(cpMainPage);

                // Go back to the root menu
                await XamarinNavigator.PopToRootAsync();
            }
        }

        // Return the correct page for Skiman mode
        MainMenu GetSkimanMenu()
        {
            // Reuses the cached MainMenu when one exists. The page is returned without being
            // pushed, so the caller decides whether it becomes the initial page or the new root.
            var cpNewPage = GetPage<MainMenu>();
            if (cpNewPage == null)
            {
                cpNewPage = CreatePage<MainMenu, MainMenuViewModel>();
            }

            // Restart data
            cpNewPage.ViewModel.ResetData();

            return cpNewPage;
        }

        // Return the correct page for Waiting Line mode
        WaitingLineMenu GetWaintingLineMenu()
        {
            // Same reuse-or-create logic as GetSkimanMenu, applied to the waiting-line menu.
            var cpNewPage = GetPage<Pages.WaitingLineMenu>();
            if (cpNewPage == null)
            {
                cpNewPage = CreatePage<Pages.WaitingLineMenu, WaitingLineMenuViewModel>();
            }

            // Restart data
            cpNewPage.ViewModel.ResetData();

            return cpNewPage;
        }

        /// <summary>
        /// Diplay a popup that gets the camera screen to read scanner codes on a page
        /// </summary>
        /// <param name="sender">Caller of the scan method</param>
        void DisplayCameraPopup(BaseViewModel sender)
        {
            // Captured by the scan handler below and overwritten on each result.
            string sResult = string.Empty;

            // Generate the scanner page and bind result action
            var cameraPopupPage = new ZXingScannerPage();

            // Display it as a popup
            XamarinNavigator.PushModalAsync(cameraPopupPage);

            // The handler is attached after the push has started. It turns scanning off first,
            // then builds the code to hand back.
            cameraPopupPage.OnScanResult += (Result result) =>
            {
                cameraPopupPage.IsScanning = false;
                sResult = result.Text;

                if (result.BarcodeFormat == BarcodeFormat.UPC_A)
                {
                    // UPC-A results are brought to EAN-13 length by left padding. Example: a
                    // 12-digit result gets one leading '0' and becomes 13 digits. PadLeft leaves a
                    // string of 13 or more digits unchanged.
                    sResult = sResult.PadLeft(iNbrDigitEAN13, '0');
                }

                // Force modal close before giving the scanner code to the sender on the main thread
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The pop and the sender callback both run on the main thread. The modal pop
                    // is started before OnReadCamera but is not awaited.
                    XamarinNavigator.PopModalAsync();
                    sender.OnReadCamera(sResult);
                }
                );
            };
        }

        /// <summary>
        /// Opens the return control page and resets its view model. Nothing happens when the page
        /// is already on top.
        /// </summary>
        async Task DisplayReturnControl()
        {
            var cpReturnControlPage = await DisplayPage<ReturnControl, ReturnControlViewModel>();

                    if (cpReturnControlPage != null)
                    {
                        // Restart data
                        cpReturnControlPage.ViewModel.ResetData();
                    }
        }

        /// <summary>
        /// Same pattern for the exchange page: open it, then reset its view model when it was
        /// pushed.
        /// </summary>
        async Task DisplayExchange()
        {
            var cpExchangePage = await DisplayPage<ExchangePage, ExchangeViewModel>();
                    if(cpExchangePage != null)
                    {
                        cpExchangePage.ViewModel.ResetData();
                    }
        }

        /// <summary>
        /// Applies a side effect chosen by the sender's type to the page being returned to, then
        /// pops the current page. Each branch works on a cached page that GetPage finds by type.
        /// </summary>
        async Task NavigateBackward(BaseViewModel sender)
        {
            // From the about page, returns on the good menu page
            if (sender is AboutViewModel)
            {
                // For the about page, the menu for the current pocket mode is reused or created
                // and made the root before popping.
                Page cpNewPage = null;

                // Depending of the Pocket mode, the initial content hasn't the same
                switch (Settings.CurrentMode)
                {
                    case PocketMode.Skiman:
                        cpNewPage = GetSkimanMenu();
                        break;

                    case PocketMode.WaitingLine:
                        cpNewPage = GetWaintingLineMenu();
                        break;

                    // Theoretically unreachable case
                    case PocketMode.None:
                        break;
                }

                // Set it as root page
                SetAsRootMenu(cpNewPage);
                await XamarinNavigator.PopAsync();
            }
            else if (sender is CustomerSettingViewModel)
            {
                CustomerSettingViewModel cpCustomerSettingViewModel = sender as CustomerSettingViewModel;
                // Only a validated setting is copied back into the booking details' selected item,
                // and then SelectNextBookingItem moves the booking on. An unvalidated setting
                // leaves the booking untouched.
                if (cpCustomerSettingViewModel.IsSettingValidated)
                {
                    // Retrieve the BookingDetailsViewModel
                    var cpBookingDetailsPage = GetPage<BookingDetails>();
                    if (cpBookingDetailsPage != null && cpBookingDetailsPage.ViewModel.SelectedItem != null)
                    {
                        // Update the item in the view to set
                        cpBookingDetailsPage.ViewModel.SelectedItem.ItemSettingValue = cpCustomerSettingViewModel.OutputControlItem.CustomerSetting;

                        cpBookingDetailsPage.ViewModel.SelectNextBookingItem(true);
                    }
                }
            }
            else if (sender is StoredListItemViewModel)
            {
               // Returning from a stored list's items resets the stored list view model.
               var cpStoredListViewController = GetPage<StoredList>();
                    cpStoredListViewController.ViewModel.ResetData();
            }
            else if (sender is InventoryItemViewModel)
            {
                var cpInventoryViewController = GetPage<Inventory>();
                // Returning from inventory items calls ResetSlctdInv on the inventory view model.
                cpInventoryViewController.ViewModel.ResetSlctdInv();
            }
            else if (sender is AttachEmptyPackDetailViewModel)
            {
                // Reload the rent sheets with an empty pack
                var cpAttachEmptyPackPage = GetPage<AttachEmptyPack>();
                // The command is null-checked before the reload, the same way as in the
                // AttachEmptyPack navigation case.
                if (cpAttachEmptyPackPage.ViewModel.LoadRentSheetWithEmptyPackCmd != null)
                {
                    cpAttachEmptyPackPage.ViewModel.LoadRentSheetWithEmptyPackCmd.Execute(null);
                }
            }

            // Reached by every sender, including the about page branch, which has already popped
            // once above.
            await XamarinNavigator.PopAsync();
        }

        /// <summary>
        /// Picks the next page from the sender's type and state, pushes it and gives it the data it
        /// needs. A sender that matches no branch returns to the root menu. A matched branch with
        /// nothing to open leaves the stack as it is.
        /// </summary>
        async Task NavigateForward(BaseViewModel sender)
        {
            // From the welcome customer screen, go to customer details for booking details
            if (sender is WelcomeCustomerViewModel)
            {
                // A booking in state "U" goes straight to booking details. Any other state, or no
                // selection at all, opens the customer details page with the selected item, which
                // can be null in that case.
                var welcomeCustomerViewModel = sender as WelcomeCustomerViewModel;

                // Check if the selected booking is for a pickup to go to the booding page
                if (welcomeCustomerViewModel.SelectedItem != null &&
                    !string.IsNullOrEmpty(welcomeCustomerViewModel.SelectedItem.BookingState) &&
                    welcomeCustomerViewModel.SelectedItem.BookingState.Equals("U"))
                {
                    var cpBookingDetailsPage = await DisplayPage<BookingDetails, BookingDetailsViewModel>();

                    // Give the booking to treat
                    if (cpBookingDetailsPage != null)
                    {
                        // The booking code and the customer code both come from the selected
                        // booking.
                        cpBookingDetailsPage.ViewModel.InitializeData(welcomeCustomerViewModel.SelectedItem.Code, welcomeCustomerViewModel.SelectedItem.Customer.Code);
                    }
                }
                else
                {
                    var cpCustomerDetailsPage = await DisplayPage<wCustomerDetails, CustomerDetailsViewModel>();

                    if(cpCustomerDetailsPage != null)
                    {
                        cpCustomerDetailsPage.ViewModel.InitializeData(welcomeCustomerViewModel.SelectedItem);
                    }
                }
            }

            // From the Custome details, go to the Output control or the Booking details, depending on the customer details
            else if (sender is CustomerDetailsViewModel)
            {
                var customerDetailsViewModel = sender as CustomerDetailsViewModel;
                // If there is no Booking central code, then it's an output control need, from the WelcomeCustomer
                if (string.IsNullOrEmpty(customerDetailsViewModel.BookingCentralCode))
                {
                    var cpOutputControlPage = await DisplayPage<OutputControl, OutputControlViewModel>();

                    if(cpOutputControlPage != null)
                    {
                        cpOutputControlPage.ViewModel.InitializeData(customerDetailsViewModel.CustomerData.Code, customerDetailsViewModel.CustomerData.Firstname);
                    }
                }
                // If it's a booking, then open the booking details page
                else if (!string.IsNullOrEmpty(customerDetailsViewModel.BookingCode))
                {
                    var cpBookingDetailsPage = await DisplayPage<BookingDetails, BookingDetailsViewModel>();

                    // Give the booking to treat
                    if (cpBookingDetailsPage != null)
                    {
                        cpBookingDetailsPage.ViewModel.InitializeData(customerDetailsViewModel.BookingCode, customerDetailsViewModel.CustomerData.Code);
                    }
                }
                else
                {
                    BaseViewModel.DisplayErrorToaster("Impossible d'afficher la résa car le code résa est vide !", ErrorToaster.LENGTH_SHORT);
                }
            }
            else if (sender is ReturnControlViewModel)
            {
                var returnControlViewModel = sender as ReturnControlViewModel;

                // The selector is opened inside a main-thread callback that is not awaited, so
                // NavigateForward returns before the return control selector is shown.
                Device.BeginInvokeOnMainThread(async() =>
                {
                    // Select the rent sheet to treat
                    var cpListEntitySelectorReturnControl = await DisplayListSelector<ListeEntitySelectorReturnControlViewModel>();
                    if (cpListEntitySelectorReturnControl != null)
                    {
                        cpListEntitySelectorReturnControl.ViewModel.ResetData();
                        cpListEntitySelectorReturnControl.ViewModel.SetClient(returnControlViewModel);
                    }
                }
                );
            }

            // From the output control screen, optionaly display customer setting page
            else if (sender is OutputControlViewModel)
            {
                var outputControlViewModel = sender as OutputControlViewModel;

                // The settings page opens only when the selected item requires a customer setting.
                // Otherwise the output control page stays where it is.
                if (outputControlViewModel.SelectedItem != null && outputControlViewModel.SelectedItem.IsCustomerSettingRequired)
                {
                    var cpWReglagesPage = await DisplayPage<wReglages>();

                    if(cpWReglagesPage != null)
                    {
                        // wReglages is built without a view model here. Its data is supplied
                        // through LoadPageData after it is pushed.
                        cpWReglagesPage.LoadPageData(outputControlViewModel.SelectedItem);
                    }
                }
            }

            else if (sender is BookingDetailsViewModel)
            {
                var bookingDetailsViewModel = sender as BookingDetailsViewModel;

                // Check if there is still some item to treat, if not display the welcome customer
                if (bookingDetailsViewModel.SelectedItem != null && bookingDetailsViewModel.SelectedItem.ItemToSet != null)
                {
                    // As with return control, the push happens later on the main thread and is not
                    // awaited.
                    Device.BeginInvokeOnMainThread(async () => {
                        var cpWReglagesPage = await DisplayPage<wReglages>();

                        if (cpWReglagesPage != null)
                        {
                            cpWReglagesPage.LoadPageData(bookingDetailsViewModel.SelectedItem.ItemToSet);
                        }
                    }
                    );
                }
                else
                {                   
                    // Navigate back to the main screen
                    await RemovePageToMainScreenAsync();
                }
            }
            // From the stored list screen, go to the stored list item screen
            else if (sender is StoredListViewModel)
            {
                var storedListViewModel = sender as StoredListViewModel;

                // If a list has been selected
                if (storedListViewModel.SelectedList != null)
                {
                    var cpStoredListItemPage = await DisplayPage<StoredListItem, StoredListItemViewModel>();

                        if (cpStoredListItemPage != null)
                        {
                            cpStoredListItemPage.ViewModel.InitializeData(DbConnector,storedListViewModel.SelectedList);
                        }
                }
                else
                {
                    // Navigate back to the main screen
                    await RemovePageToMainScreenAsync();
                }
            }
            // From the inventory screen, go to the inventory item screen
            else if (sender is InventoryViewModel)
            {
                var inventoryViewModel = sender as InventoryViewModel;

                // If a list has been selected
                if (inventoryViewModel.SelectedInventoryCode > 0)
                {
                    // A code of zero or below means no inventory is chosen, and then nothing is
                    // opened.
                    var cpInventoryItemPage = await DisplayPage<InventoryItem, InventoryItemViewModel>();

                    if (cpInventoryItemPage != null)
                    {
                        cpInventoryItemPage.ViewModel.InitializeData(DbConnector, inventoryViewModel.SelectedInventory);
                        // The item page receives the database and the selected inventory before
                        // its items are loaded.
                        cpInventoryItemPage.ViewModel.LoadInventoryItemsCmd.Execute(null);
                    }
                }
            }

            else if (sender is MainMenuViewModel)
            {
                // The first main menu forwards to the MainMenu1 page, with the same pass feet rule
                // as the MainMenu1 command.
                var cpMainMenuVersion1 = await DisplayPage<MainMenu1, MainMenu1ViewModel>();

                if (cpMainMenuVersion1 != null)
                {
                    // Restart data
                    cpMainMenuVersion1.ViewModel.ResetData();

                    if ((EnumMagasinTypeCentrale)connManager.GetCenraleMagasin() == EnumMagasinTypeCentrale.Caisse)
                    {
                        // Display the pass feet only for this shop type
                        cpMainMenuVersion1.ViewModel.IsPassFeetVisible = true;
                    }
                }
            }

            // From the attach empty pack screen, go to the attach empty pack detail screen
            else if (sender is AttachEmptyPackViewModel)
            {
                var senderViewModel = sender as AttachEmptyPackViewModel;

                // If a rentsheet has been selected
                if (senderViewModel != null && senderViewModel.RentSheetCodeSelected > 0)
                {
                    var cpAttachEmptyPackDetailPage = await DisplayPage<AttachEmptyPackDetail, AttachEmptyPackDetailViewModel>();

                    if (cpAttachEmptyPackDetailPage != null)
                    {
                        // Passes the selected rent sheet code and customer names, then awaits
                        // LoadItemData, so the details are loaded before this method returns.
                        cpAttachEmptyPackDetailPage.ViewModel.InitializeData(senderViewModel.RentSheetCodeSelected, senderViewModel.sCustomerName, senderViewModel.sCustomerSurname);
                        await cpAttachEmptyPackDetailPage.ViewModel.LoadItemData();
                    }
                }
            }

            // Unknown sender
            else
            {
                // Navigate back to the main screen
                await RemovePageToMainScreenAsync();
            }
        }

        #region Interface INavMediatorClient
        // Change the list of items to choose from in the list selector
        private async Task<ListEntitySelector> DisplayListSelector<TViewModel>() where TViewModel:ListeEntitySelectorBaseViewModel
        {
            // One ListEntitySelector page serves every kind of selector. A cached page gets a new
            // view model only when its current one is not already a TViewModel; otherwise the
            // existing instance is kept and callers reset it. Returns null without pushing when
            // the selector is already the current page.
            var cpNewPage = GetPage<ListEntitySelector>();
            if (cpNewPage == null)
            {
                cpNewPage = CreatePage<ListEntitySelector, TViewModel>();
            }
            else
            {
                // Check if it's not on top of the stack
                if(cpNewPage == navigationPage.CurrentPage)
                {
                    cpNewPage = null;
                }
                else if(!(cpNewPage.BindingContext is TViewModel))
                {
                    // Instanciate the new view model and bind it
                    TViewModel viewModel = (TViewModel)Activator.CreateInstance(typeof(TViewModel), new object[] { this, connManager });

                    cpNewPage.SetViewModel<TViewModel>(viewModel);
                }
            }

            if (cpNewPage != null)
            {                
                await XamarinNavigator.PushAsync(cpNewPage);
            }
            return cpNewPage;
        }

        // Display a content page (for template needs)
        async Task<TPage> DisplayPage<TPage>() where TPage : ContentPage
        {
            // Page types opened through this overload must have a constructor taking only the
            // controller, because that is how the one-argument CreatePage builds them.
            var cpNewPage = GetPage<TPage>();
            if (cpNewPage == null)
            {
                cpNewPage = CreatePage<TPage>();
            }
            else
            {
                // Check if it's not on top of the stack
                if (cpNewPage == navigationPage.CurrentPage)
                {
                    cpNewPage = null;
                }
            }
            
            if (cpNewPage != null)
            {
                await XamarinNavigator.PushAsync(cpNewPage);
            }    
            
            return cpNewPage;
        }

        // Asynchronously display a page corresponding at specific ViewModel based on Type
        async Task<TPage> DisplayPage<TPage, TViewModel>() where TPage : ContentPage where TViewModel : BaseViewModel
        {
            // Returns the cached page, or a new one bound to a new TViewModel, and pushes it.
            // Returns null when the page is already current. A cached page keeps its first view
            // model, so callers reset its data after each display.
            var cpNewPage = GetPage<TPage>();
            if (cpNewPage == null)
            {
                cpNewPage = CreatePage<TPage, TViewModel>();
            }
            // Check if it's not already top of the stack
            else if(cpNewPage == navigationPage.CurrentPage)
            {
                cpNewPage = null;
            }

            if (cpNewPage != null)
            {
                await XamarinNavigator.PushAsync(cpNewPage);
            }            
            
            return cpNewPage;
        }
        #endregion

        #region Private methods
        // Return the content page of the given type
        TPage GetPage<TPage>() where TPage : ContentPage
        {
            // Searches the cache twice, once with Any and once with FirstOrDefault. Returns null
            // when no page has exactly this runtime type.
            var pageType = typeof(TPage);

            TPage cpCurrentPage = null;

            if (Pages.Any(FindPagePredicate(pageType)))
            {
                cpCurrentPage = (TPage)Pages.FirstOrDefault(FindPagePredicate(pageType));
            }

            return cpCurrentPage;
        }

        // Return an new content page of the given type
        TPage CreatePage<TPage>() where TPage : ContentPage
        {
            // Reflection needs TPage to have a public constructor that takes the controller. The
            // new page is added to the cache so later calls reuse it.
            TPage newPage = (TPage)Activator.CreateInstance(typeof(TPage), new object[] { this });
            Pages.Add(newPage);

            return newPage;
        }

        // Create the view associated to the viewModel
        TPage CreatePage<TPage, TViewModel>() where TPage : ContentPage where TViewModel : BaseViewModel
        {
            // The view model is built first, with the controller and the connection manager. It is
            // then the only constructor argument of the page, and the page is cached.
            TViewModel viewModel = (TViewModel)Activator.CreateInstance(typeof(TViewModel), new object[] { this, connManager });

            // Give the view with the viewmodel in parameter
            TPage newPage = (TPage)Activator.CreateInstance(typeof(TPage), new object[] { viewModel });

            Pages.Add(newPage);

            return newPage;
        }

        /// <summary>
        /// Closure associate to Find method of System.Linq
        /// </summary>
        /// <param name="typePage">The page's type arg</param>
        /// <returns></returns>
        Func<ContentPage, bool> FindPagePredicate(System.Type typePage)
        {
            // Compares exact types, so a page of a derived type does not match a request for its
            // base type.
            return p => p.GetType() == typePage;
        }

        /// <summary>
        /// Back to the top of Main Page with a message and loader
        /// </summary>
        /// <returns></returns>
        async Task RemovePageToMainScreenAsync()
        {
            // The loader stays visible while the pop runs and is hidden once it completes.
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Retour à la page principale");
            await XamarinNavigator.PopToRootAsync();
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }
        #endregion

        /// <summary>
        /// Intent to be connected to the last server and shop for the Ellevik app
        /// </summary>
        async Task FirstConnectionAsync()
        {
            // Uses the address and shop name stored from the previous session. The flow is: check
            // that the address can be used, ask whether the server there is the same as before,
            // then reconnect, associate a shop, or report an error.
            string sLastAddr = connManager.GetLastAddr();
            string sLastNameMag = connManager.GetLastMag();

            string sError = string.Empty;
            // On failure, sError holds the reason, and it is shown as a toast.
            if (connManager.IsConnectionPossible(out sError, sLastAddr))
            {
                var tSameServer = (false, string.Empty);

                Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Demande Id serveur ...");
                tSameServer = await connManager.IsSameServer(sLastAddr);
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();

                // IsSameServer returns a flag and an error message. A non-empty message means the
                // check failed, and then the flag is not used.
                if (string.IsNullOrEmpty(tSameServer.Item2))
                {
                    // Sameserver true
                    if (tSameServer.Item1)
                    {
                        // With no stored shop name, the shop association flow runs instead of a
                        // plain reconnection.
                        if(string.IsNullOrEmpty(sLastNameMag))
                        {
                            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Connexion en cours ...");
                            await TryToAssociateToMagAsync(sLastAddr);
                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                        }
                        else
                        {
                            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Connexion en cours ...");
                            // With a stored shop, a direct reconnection is tried. Only a failure
                            // produces a toast.
                            var tConnection = await connManager.TryConnectionToAsync(sLastAddr);
                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();

                            if (!tConnection.isConnectionOk)
                            {
                                BaseViewModel.DisplayErrorToaster(tConnection.sMsgReturned, ErrorToaster.LENGTH_SHORT);
                            }
                        }
                    }
                    // Sameserver false
                    else
                    {
                        // A different server leads to a warning, then a new shop association on
                        // the same address.
                        BaseViewModel.DisplayWarningToaster("Attention ! Vous n'êtes plus sur le même serveur !", ErrorToaster.LENGTH_SHORT);

                        // Try associate an available shop
                        Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Connexion en cours ...");
                        await TryToAssociateToMagAsync(sLastAddr);
                        Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    }
                }
                else
                {
                    BaseViewModel.DisplayErrorToaster(tSameServer.Item2, ErrorToaster.LENGTH_SHORT);
                }
            }
            else
            {
                BaseViewModel.DisplayErrorToaster(sError, ErrorToaster.LENGTH_SHORT);
            }
        }

        // Check if the association to a magasin is possible or try to set one
        async Task TryToAssociateToMagAsync(string sServerIp)
        {
            // The tuple holds the state, the shop list and a message. A null list means the lookup
            // failed, and the message is shown as an error.
            var magRes = (enumAssoServeurState.Error, (List<MagasinEntity>)null, string.Empty);

            magRes = await connManager.FindMagToAssociateWithAsync(sServerIp);

            if (magRes.Item2 != null)
            {
                // Only one mag, set it in the app
                if (magRes.Item2.Count == 1)
                {
                    // With exactly one shop, only Succes and PstNotAllowed give feedback. Any
                    // other state shows nothing.
                    if (magRes.Item1 == enumAssoServeurState.Succes)
                    {
                        BaseViewModel.DisplayInfoToaster("L'appareil est connecté. " + connManager.GetInfo(), ErrorToaster.LENGTH_SHORT);
                    }
                    else if (magRes.Item1 == enumAssoServeurState.PstNotAllowed)
                    {
                        // Tell to customer it can't work with it
                        await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(magRes.Item3);
                    }
                }
                // More than 1 mag, set it in the app
                else if (magRes.Item2.Count > 1)
                {
                    // Example: when three shops are returned, the shop selector opens with this
                    // controller as its client.
                    await DisplayChangeMagsPageAsync(magRes.Item2);
                }
                // 0 mag 
                else if (magRes.Item2.Count == 0)
                {
                    BaseViewModel.DisplayErrorToaster(@"Ellevik n'a renvoyé aucun magasin de connexion !", ErrorToaster.LENGTH_SHORT);
                }
            }
            else
            {
                BaseViewModel.DisplayErrorToaster(magRes.Item3, ErrorToaster.LENGTH_SHORT);
            }
        }

        /// <summary>
        /// Prepares shops for the generic selector by copying each Libelle into NameEntity. It
        /// stores them as this controller's collection, then opens the shop selector with the
        /// controller as client. As the IListEntitySelectorClient, the controller handles a chosen
        /// shop in SetSelectedEntity.
        /// </summary>
        async Task DisplayChangeMagsPageAsync(List<MagasinEntity> lMags)
        {
            var tmpList = new List<BaseEntity>();
            // Format name entity and add it to the list
            foreach (var item in lMags)
            {
                // To display the good value in the page
                item.NameEntity = item.Libelle;

                tmpList.Add(item);
            }

            // Set the entity to display as collection of mags
            SetCollectionEntity(tmpList);

            ListEntitySelector cpListEntitySelectorShop = await DisplayListSelector<ListeEntitySelectorShopsViewModel>();
            if (cpListEntitySelectorShop != null)
            {
                cpListEntitySelectorShop.ViewModel.ResetData();
                cpListEntitySelectorShop.ViewModel.SetClient(this);
            }
        }

        /// <summary>
        /// Reconnects to the previous server while a loader is shown. On failure it queues the
        /// error toast on the main thread and returns false. Callers in NotifyNavigation ignore
        /// this result and call IsConnected again.
        /// </summary>
        async Task<bool> TryConnectionProcess()
        {
            bool bResult = true;

            (bool bSuccess, string sMessage) tBoolString = (false, string.Empty);

            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Connexion en cours...");
            tBoolString = await connManager.TryConnectionToPreviousAsync();

            if (!tBoolString.bSuccess)
            {
                Device.BeginInvokeOnMainThread(() =>
                    BaseViewModel.DisplayErrorToaster(tBoolString.sMessage, ErrorToaster.LENGTH_SHORT));

                bResult = false;
            }

            Acr.UserDialogs.UserDialogs.Instance.HideLoading();

            return bResult;
        }

        #region Interface IListEntitySelectorClient
        /// <summary>
        /// Give the collection to choose from
        /// </summary>
        /// <returns>The collection entity that the user can choose between</returns>
        public List<Entities.Common.BaseEntity> GetCollectionEntity()
        {
            // Returns the list last passed to SetCollectionEntity, or null if none has been set.
            return collectionEntityToChooseFrom;
        }

        /// <summary>
        /// Give to the client the entity collection to SetCollectionEntity
        /// </summary>
        /// <param name="collectionEntity">the list of collection</param>
        public void SetCollectionEntity(List<Entities.Common.BaseEntity> collectionEntity)
        {
            // Prevent add
            if (collectionEntityToChooseFrom != null)
            {
                // The previous list is emptied before the field is pointed at the new one.
                // Afterwards the field refers to the caller's own list object, not a copy, so
                // later changes to that list show through GetCollectionEntity.
                collectionEntityToChooseFrom.Clear();
            }
            else
            {
                collectionEntityToChooseFrom = new System.Collections.Generic.List<BaseEntity>();
            }

            // Set the new collection entity
            collectionEntityToChooseFrom = collectionEntity;
        }

        /// <summary>
        /// Set the selected entity about the collection
        /// </summary>
        /// <param name="selectedEntity">the selected entity</param>
        /// <returns></returns>
        public async Task SetSelectedEntity(Entities.Common.BaseEntity selectedEntity)
        {
            // Handles a choice from the shop selector by associating that shop, using the last
            // server address.
            MagasinEntity magSelected = null;
            ServerInfo info = null;

            var result = (enumAssoServeurState.Error, string.Empty);

            // A null selection does nothing. A selection that is not a MagasinEntity shows an
            // error toast.
            if (selectedEntity != null)
            {
                magSelected = selectedEntity as MagasinEntity;

                if (magSelected != null)
                {
                    // Format Serverinfo obj
                    info = new ServerInfo();
                    info.IpAddress = connManager.GetLastAddr();
                    info.SelectedMagasin = magSelected;

                    result = await connManager.SetAssociationToMagAsync(info);

                    // Succes shows the connection info. PstNotAllowed shows a blocking alert.
                    // Error shows the returned message, or a built one naming the shop. Other
                    // states show nothing.
                    if (result.Item1 == enumAssoServeurState.Succes)
                    {
                        BaseViewModel.DisplayInfoToaster("L'appareil est connecté " + connManager.GetInfo(), ErrorToaster.LENGTH_SHORT);
                    }
                    // Error
                    else if (result.Item1 == enumAssoServeurState.PstNotAllowed)
                    {
                        // Tell to customer it can't work with it
                        await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(result.Item2);
                    }
                    else if (result.Item1 == enumAssoServeurState.Error)
                    {
                        // Example: an Error with an empty message, for a shop whose Libelle is X,
                        // becomes a toast naming shop X.
                        if(string.IsNullOrEmpty(result.Item2))
                        {
                            result.Item2 = @"Impossible d'associer le magasin " + info.SelectedMagasin.Libelle
                                + @" avec le Pocket";
                        }

                        BaseViewModel.DisplayErrorToaster(result.Item2, ErrorToaster.LENGTH_SHORT);
                    }
                }
                else
                {
                    BaseViewModel.DisplayErrorToaster("Impossible de convertir l'objet séléctionné", ErrorToaster.LENGTH_SHORT);
                }
            }
        }
        #endregion

        #region  Get salers procedures
        /// <summary>
        /// Check if there is no assoc to a saler yet, then try to assoc
        /// </summary>
        async Task<bool> SalerCheckAsync()
        {
            // Status codes from GetSalerAssociated: 1 means a saler is already associated (info
            // toast, returns true), 2 starts the login flow, 0 shows a blocking alert, and any
            // negative value shows an error toast. A positive code other than 1 or 2 returns false
            // with no message.
            bool bRes = false;
            ValueTuple<int, string, string> resFind = (-1, string.Empty, string.Empty);

            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Vérification vendeur ...");
            resFind = await salerManager.GetSalerAssociated();
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();

            if (resFind.Item1 > 0)
            {
                if (resFind.Item1 == 1)
                {
                    bRes = true;

                    // Info
                    BaseViewModel.DisplayInfoToaster(resFind.Item3, ErrorToaster.LENGTH_SHORT);
                }
                else if (resFind.Item1 == 2)
                {
                    // Code 2 takes the current page as a MainMenu. Its view model's scan events
                    // are unbound while the login popup is open and bound again afterwards.
                    var cpMainPage = (navigationPage.CurrentPage as Pages.MainMenu);

                    // Try associate the saler
                    cpMainPage.ViewModel.UnbindScanEvents();
                    bRes = await TryToAsssociateSalerAsync();
                    cpMainPage.ViewModel.BindScanEvents();

                    cpMainPage = null;
                }
            }
            else if (resFind.Item1 == 0)
            {
                AlertConfig configRessourceAsso = new AlertConfig
                {
                    Title = "Attention",
                    Message = resFind.Item3,
                    OkText = "OK"
                };

                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(configRessourceAsso);
            }
            else // -1
            {
                BaseViewModel.DisplayErrorToaster(resFind.Item3, ErrorToaster.LENGTH_SHORT);
            }

            return bRes;
        }

        /// <summary>
        /// Display the saler pop up and try to assoc with the code inside
        /// </summary>
        /// <returns>If the saler has been associated with success</returns>
        async Task<bool> TryToAsssociateSalerAsync()
        {
            bool bResult = false;
            (bool bValidate, string sCodeSaler, string sPwdCode) tuple = (false, string.Empty, string.Empty);

            // The popup opens with an empty message and saler-specific placeholders. Cancelling
            // shows a toast and returns false.
            tuple = await ShowLoginPopUpScanManagingAsync("Identification du skiman", "", "Code vendeur", "Mot de passe");

            if (tuple.bValidate)
            {
                (bool bRes, string sRes) = (false, string.Empty);

                (bRes, sRes) = await salerManager.SetAssoToSaler(tuple.sCodeSaler, tuple.sPwdCode);

                // Assignment inside the condition: bResult takes the association result, and the
                // branch tests that same value.
                if (bResult = bRes)
                {
                    BaseViewModel.DisplayInfoToaster(sRes, ErrorToaster.LENGTH_SHORT);
                }
                else
                {
                    BaseViewModel.DisplayErrorToaster(sRes, ErrorToaster.LENGTH_SHORT);
                }
            }
            else
            {
                BaseViewModel.DisplayErrorToaster("Identification vendeur annulé !", ErrorToaster.LENGTH_SHORT);
            }

            return bResult;
        }
        #endregion

        /// <summary>
        /// A popup displaying to logs from a loggin page
        /// </summary>
        /// <param name="sTitle">Popup title</param>
        /// <param name="sMsg">Popup message</param>
        /// <param name="sLogPlaceholder">Login's entry placeholder</param>
        /// <param name="sPwdPlaceholder">Mdp' entry placeholder</param>
        /// <returns>The show popup with logs inside</returns>
        async Task<(bool bValidate, string sCodeSaler, string sPwdCode)> ShowLoginPopUpScanManagingAsync(string sTitle = "Identification", string sMsg = "Veuillez-vous indentifier", string sLogPlaceholder = "Code", string sPwdPlaceholder = "Mdp")
        {
            // Returns the popup's tuple unchanged: the validation flag, the entered code and the
            // password.
            return await CustomPopup.LoginPopupAsync<LoginPopup>(new LoginPopupVM
            {
                TxtBtnConfirn = "Confirmer",
                TxtBtnCancel = "Annuler",
                Title = sTitle,
                Msg = sMsg,
                LoginPlaceHolder = sLogPlaceholder,
                PwdPlaceHolder = sPwdPlaceholder
            });
        }

        /// <summary>
        /// Login prompt built on the Acr.UserDialogs login dialog. It maps the dialog result to the
        /// same tuple shape as the custom popup.
        /// </summary>
        async Task<(bool bValidate, string sCodeSaler, string sPwdCode)> ShowLoginPopUpAsync(string sTitle = "Identification", string sMsg = "Veuillez-vous indentifier", string sLogPlaceholder = "Code", string sPwdPlaceholder = "Mdp")
        {
            bool bValidate = false;
            string sSalerCode = null;
            string sPwdCode = null;

            LoginConfig configLoginPopup = new LoginConfig
            {
                CancelText = "Annuler",
                OkText = "Valider",
                Title = sTitle,
                Message = sMsg,
                LoginPlaceholder = sLogPlaceholder,
                PasswordPlaceholder = sPwdPlaceholder
            };

            LoginResult tUserRes = await Acr.UserDialogs.UserDialogs.Instance.LoginAsync(configLoginPopup);

            if (tUserRes != null)
            {
                // bValidate takes the OK flag even when the login text is empty. In that case both
                // returned strings stay null.
                if (bValidate = tUserRes.Ok)
                {
                    if (!string.IsNullOrEmpty(tUserRes.LoginText))
                    {
                        sPwdCode = tUserRes.Password;
                        sSalerCode = tUserRes.LoginText;
                    }
                }
            }

            return (
                bValidate: bValidate,
                sCodeSaler: sSalerCode,
                sPwdCode: sPwdCode);
        }
    }
}
