/*
 * Manages the list of stock inventories for one shop code and server pair, merging rows saved in
 * the local SQLite database with inventories fetched from the Ellevik server through
 * InventoryMessageFactory. InitializeData must run first: it creates the two database managers and
 * sets CodeMag and ServerId, which filter every local query, save and delete. The load commands
 * rebuild InventoryModelCollection as a header row followed by models, each styled, filtered by
 * the sale and rent checkboxes and sorted by OrderInventory. Each added model's PropertyChanged
 * goes to HdlInvMdlEvnt, which writes status changes back to the database. The pop-up command
 * deletes an inventory from the database and the screen, and a tap stores the chosen inventory and
 * navigates on.
 */
using Acr.UserDialogs;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.Inventory.Message;
using ZenraDor.Entities.Inventory.Model;
using ZenraDor.Entities.Inventory.Enum;
using ZenraDor.Controllers;
using ZenraDor.Entities.Inventory;
using ZenraDor.Platform.Common.MessageFactory;
using ZenraDor.Platform.Common.Database;

using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks; 
using System.Windows.Input;

using Xamarin.Forms;
using SQLite;

namespace ZenraDor.ViewModels
{
    public class InventoryViewModel : OffLineMenuViewModel
    {
        #region Private Props
        /// <summary>
        /// Created by InitializeData and null until then; before that call, the local load and
        /// delete paths catch the resulting NullReferenceException and show a toaster instead.
        /// </summary>
        private InventoryDbManager                  DbInventoryManager      = null; 
        /// <summary>
        /// Item store, used only to delete the lines of an inventory by its local Id before the
        /// inventory row itself is removed.
        /// </summary>
        private InventoryItemDbManager              DbInventoryItemyManager = null;
        /// <summary>
        /// Shop code and server id that scope local data: rows whose CodeMag or ServerId differ are
        /// never listed, looked up or deleted by this view model.
        /// </summary>
        private string                              codeMag;
        private string                              serverId;
        private InventoryModel                      selectedInventory;
        /// <summary>
        /// -1 means no inventory is selected; GetInventorySavedInBd returns null for any negative
        /// code without querying.
        /// </summary>
        private int                                 selectecInventoryCode;
        /// <summary>
        /// InitInventoryCollection puts the header at index 0, and AddInventoryInModels inserts new
        /// rows at index 1, relying on that header.
        /// </summary>
        private ObservableCollection<InventoryModel> inventoryModelCollection;
        /// <summary>
        /// Checkbox filters read by UpdtVisibilityInv and by the two check-changed commands;
        /// ResetData turns both on.
        /// </summary>
        private bool                                isRentChecked;
        private bool                                isSaleChecked;
        #endregion
        #region Constructor
        public InventoryViewModel(INavigationMediator navigationItem) : base(navigationItem) { }

        public InventoryViewModel(INavigationMediator navigationManager, IConnectionService connService)
                                                 : base(navigationManager, connService) { }
        #endregion
        #region Props
        /// <summary>
        /// Represente le code magasin de la connexion actuelle
        /// </summary>
        [DataMemberAttribute] public string CodeMag
        {
            get { return codeMag; }
            set { if(codeMag != value) { codeMag = value; OnPropertyChanged("CodeMag"); } }
        }

        /// <summary>
        /// Unlike the other properties, setting ServerId raises no PropertyChanged, so a bound view
        /// is not told of the change.
        /// </summary>
        [DataMemberAttribute] public string ServerId
        {
            get { return serverId; }
            set { serverId = value; }
        }
 
        [DataMemberAttribute]
        public InventoryModel SelectedInventory
        {
            get { return selectedInventory;}
            set { if(selectedInventory != value) { selectedInventory = value; OnPropertyChanged("SelectedInventory"); } }
        }

        [DataMemberAttribute]
        public int SelectedInventoryCode
        {
            get { return selectecInventoryCode;}
            set { if(selectecInventoryCode != value) { selectecInventoryCode = value; OnPropertyChanged("SelectedInventoryCode"); } }
        }

        [DataMemberAttribute]
        public ObservableCollection<InventoryModel> InventoryModelCollection
        {
            get { return inventoryModelCollection;}
            // Replacing the instance, as InitInventoryCollection and OrderInventory do, raises
            // this notification; adding or removing items relies on the collection's own events.
            set { if(inventoryModelCollection != value) { inventoryModelCollection = value; OnPropertyChanged("InventoryModelCollection");} }
        }

        [DataMemberAttribute]
        public bool IsRentChecked
        {
            get { return isRentChecked; }
            set { if(isRentChecked != value) { isRentChecked = value; OnPropertyChanged("IsRentChecked"); } }
        }

        [DataMemberAttribute]
        public bool IsSaleChecked
        {
            get { return isSaleChecked; }
            set { if(isSaleChecked != value) { isSaleChecked = value; OnPropertyChanged("IsSaleChecked"); } }
        }

        #endregion

        //***************************************************************************
        public override void ResetData()
        {
            base.ResetData();
            Title = "Listes des inventaires";
            // With both filters on, every sale or rent inventory added afterwards is visible under
            // UpdtVisibilityInv.
            IsRentChecked = true;
            IsSaleChecked = true;
            SelectedInventoryCode = -1;
            SelectedInventory = null;
        }

        public void ResetSlctdInv()
        {
            // Clears only the selection, leaving the title and the sale and rent filters as they
            // are.
            base.ResetData();
            SelectedInventoryCode = -1;
            SelectedInventory     = null;
        }

        internal void InitializeData(SQLiteConnection dbConnector, string sCodeMag, string sServerId)
        {
            // The managers are built only on the first call; later calls with another connection
            // keep the managers built from the first one.
            if(DbInventoryManager == null)
            {
                DbInventoryManager = new InventoryDbManager(dbConnector);
            }

            if (DbInventoryItemyManager == null)
            {
                DbInventoryItemyManager = new InventoryItemDbManager(dbConnector);
            }

            // Set before ResetData and before any load, because every local query and delete
            // filters on these two values.
            CodeMag = sCodeMag;
            ServerId = sServerId;
            ResetData();
        }

        #region Commands
        /// <summary>
        /// Get Commands
        /// </summary>
        public ICommand SaleCheckChangedCmd { get; set; }
        public ICommand RentCheckChangedCmd { get; set; }
        public ICommand InventorySelectedCmd { get; set; }
        public ICommand LoadInventoriesCmd { get; set; }
        public ICommand LoadEllevikInventoriesCmd { get; set; }
        public ICommand PopUpMenuCmd { get; set; }

        protected override void BindCommands()
        {
            //Binding from base class
            base.BindCommands();

            //Binding commands
            SaleCheckChangedCmd = new Command( () =>
            {
                // With no collection loaded yet there is nothing to filter and the command does
                // nothing.
                if (InventoryModelCollection != null)
                {
                    //Pour chaque inventaire impactée 
                    foreach(InventoryModel itm in InventoryModelCollection)
                    {
                        // Sets IsVisible straight from the checkbox rather than through
                        // UpdtVisibilityInv, so an inventory that is both sale and rent follows
                        // whichever checkbox changed last. OrderInventory then runs once per
                        // inventory; it swaps in a new collection while the loop keeps walking the
                        // previous instance.
                        if(itm.IsInvSale)
                        {
                            itm.IsVisible = IsSaleChecked;
                        }
                        //On met à jours la coolection d'inventaires
                        OrderInventory();
                    }
                }             
            });

            RentCheckChangedCmd = new Command(() =>
            {
                if (InventoryModelCollection != null)
                {
                    //Pour chaque inventaire impactée 
                    foreach (InventoryModel itm in InventoryModelCollection)
                    {
                        // Mirror of the sale command for rent inventories, with the same
                        // last-change-wins behaviour for inventories of both kinds.
                        if (itm.IsInvRent)
                        {
                            itm.IsVisible = IsRentChecked;
                        }
                        //On met à jours la coolection d'inventaires
                        OrderInventory();
                    }
                }
            });

            // Local-only load; the Ellevik command below also contacts the server and merges both
            // sources.
            LoadInventoriesCmd = new Command(async () => {
                await LoadInventories();
            });

            LoadEllevikInventoriesCmd = new Command(async () => {
                await LoadEllevikInventories();
            });

            // The first lambda handles a tap, the second decides whether a tap is allowed.
            InventorySelectedCmd = new Command(
                (object oInvTapped) => {
                    InventoryModel invModel = oInvTapped as InventoryModel;
                    if(invModel != null)
                    {
                        OnInventorySelected(invModel);
                    }
                    else
                    {
                        DisplayErrorToaster("Impossible de convertir la selection en Inventaire");
                    }
                }, 
                  
                (object oInvTapped) =>
                {
                    // Only a visible, non-header row can be selected; a parameter that is not an
                    // InventoryModel shows a toaster and returns false.
                    bool bCanInvBeSlctd = false;
                    InventoryModel invModel = oInvTapped as InventoryModel;
                    if(invModel != null)
                    {
                        bCanInvBeSlctd = (invModel.IsVisible && !invModel.IsHeader);
                    }
                    else
                    {
                        DisplayErrorToaster("Impossible de convertir la selection en Inventaire");
                    } 
                    return bCanInvBeSlctd; 
                });

             // Delete flow: action sheet, then a confirmation whose wording depends on
             // IsSynchronized, then database deletion for loaded inventories, then removal from
             // the screen.
             PopUpMenuCmd = new Command<InventoryModel>(async(InventoryModel invSelected) => 
             {
                bool     bIsItmsDeleted = true;
                string   sMsg           = "";
                string   sTitlePopUp    = "";
                // Button texts carry the inventory code; they stay empty when no inventory is
                // passed, and in that case nothing else runs.
                string   sOk            = (invSelected != null) ? "Continuer la suppression de l'inventaire " + invSelected.Code : string.Empty;
                string   sCancel        = (invSelected != null) ? "Annuler suppression de l'inventaire " + invSelected.Code : string.Empty;

                if (invSelected != null)
                {
                    // ShowInventoryPopUpMenu blocks on the action sheet through Result; it is
                    // started with Task.Factory.StartNew and its choice awaited here, and Return
                    // or Unknown ends the command.
                    if (await Task.Factory.StartNew<UserChoises>(ShowInventoryPopUpMenu) == UserChoises.Delete)
                    {
                        // Both branches use the same title; only the unsynchronized message warns
                        // that local data would be lost.
                        if(!invSelected.IsSynchronized)
                        {
                            sMsg = "L'inventaire " + invSelected.Code + " n'est pas synchronisé, vous allez perdre toutes vos données si vous le supprimez. Voulez vous continuer la suppression ?";
                            sTitlePopUp = "ATTENTION";
                        }
                        else
                        {
                            sMsg = "Voulez vous vraiment supprimer l'inventaire " + invSelected.Code;
                            sTitlePopUp = "ATTENTION";
                        }

                        if (await UserDialogs.Instance.ConfirmAsync(sMsg, sTitlePopUp, sOk, sCancel))
                        {
                            UserDialogs.Instance.ShowLoading("Suppression en cours ...");

                            // Database rows are deleted only for loaded inventories; an inventory
                            // that is not loaded is only removed from the screen.
                            if (invSelected.IsLoaded)
                            {
                                // DeleteItmsFromDB treats zero deleted rows as failure, so it is
                                // skipped when NbrItems says there are no lines.
                                if(invSelected.NbrItems > 0)
                                {
                                   // Lines are keyed by the inventory's local Id, whereas the
                                   // inventory row is deleted by its numeric Code within the
                                   // current shop and server.
                                   if(!await DeleteItmsFromDB(invSelected.Id))
                                   {
                                      bIsItmsDeleted = false;
                                      DisplayErrorToaster("Erreur durant la suppression des itms d'inventaire en BD avec le code " + invSelected.Code);
                                   }
                                }

                                // If deleting the lines failed, the inventory row is left in the
                                // database.
                                if(bIsItmsDeleted)
                                {
                                   if(!await DeleteInvFromDB(Convert.ToInt32(invSelected.Code)))
                                   {
                                       DisplayErrorToaster("Erreur durant la suppression de l'inventaire en BD avec le code " + invSelected.Code);
                                   } 
                                }
                            }
     
                            // Screen removal runs whatever the database steps returned, so the row
                            // disappears even after a database error toaster.
                            if(!DeleteInventoryInModel(invSelected.Code))
                            {
                                DisplayErrorToaster("Erreur durant la suppression de l'inventaire affiché à l'écran avec le code " + invSelected.Code);
                            }

                            // Closes the loading dialog opened after confirmation, on every path
                            // inside the confirmed branch.
                            UserDialogs.Instance.HideLoading();
                        }
                    }
                }
             });

        }

        /// <summary>
        /// Rebuilds the list from local rows only: header first, then each saved inventory of the
        /// current shop and server, then a sort.
        /// </summary>
        private async Task LoadInventories()
        {
            List<InventoryEntity> locInventoryCollection = new List<InventoryEntity>();
 
            //On initialise la collected'inventaires
            InitInventoryCollection();

            //On charge les inventaires depuis la base de donnée local
            locInventoryCollection = await Task.Run<List<InventoryEntity>>(LoadInventoriesFromLocalBD);
            // Null means the database step already showed an error toaster; the header-only list
            // stays and no warning is added, while an empty list shows the warning.
            if (locInventoryCollection != null)
            {
                if (locInventoryCollection.Count > 0)
                {
                    //On les ajoutent à la collection d'inventaires
                    foreach (InventoryEntity invInBd in locInventoryCollection)
                    {
                        // Each row is inserted at index 1, so rows end up in reverse order until
                        // OrderInventory sorts them.
                        AddInventoryInModels(invInBd);
                    }
                    //On met à jours la coolection d'inventaires
                    OrderInventory();
                }
                else
                {
                    DisplayWarningToaster("Attention, vous n'avez aucun inventaire sauvergardé localement");
                }
            }
        }
        /// <summary>
        /// Loads local rows and server inventories, then merges them: each local inventory is
        /// paired with the server inventory of the same Code, local status is laid over it and the
        /// server's IsValid is stored back locally. If the server returns null or nothing, the
        /// current list is left untouched.
        /// </summary>
        private async Task LoadEllevikInventories()
        {
            string sErrorMsg                             = string.Empty;
            List<InventoryEntity> locInventoryCollection = new List<InventoryEntity>();
            List<InventoryEntity> ellevikInvCollection    = new List<InventoryEntity>();

            //Si hors connexion on test si il y a une connexion déjà sauvegardé à utiliser
            if (!connHelper.IsConnected())
            {
                // When offline, one attempt is made with the previously saved connection; its
                // error text is kept for the message shown if that attempt fails.
                UserDialogs.Instance.ShowLoading("Connexion en cours...");
                (_, sErrorMsg) = await connHelper.TryConnectionToPreviousAsync();
                UserDialogs.Instance.HideLoading();
            }

            if(connHelper.IsConnected())
            {
                UserDialogs.Instance.ShowLoading("Chargement en cours...");
                //On récupére les inventaires de la base de données locale en asynchrone
                locInventoryCollection = await Task.Run<List<InventoryEntity>>(LoadInventoriesFromLocalBD);
                //Puis on récupère les inventaires du serveur ellevik en asynchrone
                ellevikInvCollection = await Task.Run<List<InventoryEntity>>(LoadInventoriesFromEllevik);

                if (ellevikInvCollection != null && ellevikInvCollection.Count > 0)
                {
                    //Les inventaires du serveur sont ceux du magasin et du serveur courants
                    ellevikInvCollection.ForEach(i => { i.CodeMag = CodeMag; i.ServerId = ServerId; });
                    //On initialise la collected'inventaires
                    InitInventoryCollection();

                    if (locInventoryCollection != null && locInventoryCollection.Count > 0)
                    {
                        //On les ajoutent à la collection d'inventaires
                        var queryInv = from invInBd in locInventoryCollection
                                       join invFromEllevik in ellevikInvCollection on invInBd.Code equals invFromEllevik.Code into GrpInvs
                                       from inv in GrpInvs.DefaultIfEmpty(new InventoryEntity(invInBd, false))
                                       select new { InvBd = invInBd, InvEllevik = inv };
                        // The join's lookup of server entities is built when enumeration starts,
                        // so removing from ellevikInvCollection inside this loop does not change
                        // which pairs are produced.
                        foreach (var grpInvs in queryInv)
                        {
                            // Copies local status and the row Id onto the entity that will be
                            // displayed, so the model shows the local IsLoaded, NbrItems and
                            // IsSynchronized values and points at the existing local row for later
                            // saves.
                            grpInvs.InvEllevik.IsLoaded           = grpInvs.InvBd.IsLoaded;
                            grpInvs.InvEllevik.NbrItems           = grpInvs.InvBd.NbrItems;
                            grpInvs.InvEllevik.IsSynchronized     = grpInvs.InvBd.IsSynchronized;
                            grpInvs.InvEllevik.Id                 = grpInvs.InvBd.Id;

                            try
                            {
                                //Si la couleur de l'inventaire à afficher à l'écran est différente de la couleur d'inventaire enregistrée à l'écran
                                if(grpInvs.InvEllevik.IsValid != grpInvs.InvBd.IsValid)
                                {
                                    grpInvs.InvBd.IsValid = grpInvs.InvEllevik.IsValid;
                                    //On met à jours en BD aussi
                                    if(!await Task.Run<bool>(() => SaveInventoryInLocalDb(grpInvs.InvBd)))
                                    {
                                        DisplayErrorToaster("ATTENTION : Une erreur s'est produite lors de la mise à jours de l'inventaire en BD");
                                    }
                                }
                            }
                            catch (ArgumentNullException aen)
                            {
                                DisplayErrorToaster("Impossible de sauvegarder l'inventaire car " + aen.ParamName + " n'est pas insntancié");
                            }
                            catch (ArgumentException ae)
                            {
                                DisplayErrorToaster(ae.Message);
                            }
                            catch (Exception ex)
                            {
                                DisplayErrorToaster(ex.Message);
                            }

                            //Un inventaire valide est retiré de la liste du serveur pour ne pas être ajouté une seconde fois
                            if(grpInvs.InvEllevik.IsValid)
                            {
                                ellevikInvCollection.Remove(grpInvs.InvEllevik);
                            }
                                
                            //On ajoute l'inventaire à l'écran
                            AddInventoryInModels(grpInvs.InvEllevik);
                        }

                        //On ajoute les inventaires restants du serveur
                        foreach (InventoryEntity invFromEllevik in ellevikInvCollection)
                        {
                            // Server inventories not consumed by the join loop are shown as
                            // received, with no local status.
                            AddInventoryInModels(invFromEllevik);
                        }
                    }
                    else //Si il n'y pas d'inventaires en BD on affiche les inventaires du serveur tels quel
                    {
                        // With no local rows, every server inventory is shown as received.
                        foreach (InventoryEntity invFromEllevik in ellevikInvCollection)
                        {
                            AddInventoryInModels(invFromEllevik);
                        }
                    }

                    //On met à jours la coolection d'inventaires
                    OrderInventory();
                }
            }
            else
            {
                //On affiche le message d'erreur
                if(!String.IsNullOrEmpty(sErrorMsg))
                {
                    // Reached when still offline after the optional reconnection attempt: shows
                    // that attempt's error text if there is one, otherwise a generic offline
                    // message.
                    DisplayErrorToaster(sErrorMsg);
                }
                else
                {
                    DisplayErrorToaster("Vous êtes hors connexion");
                }
            }
            // Runs on every path, including the offline one where the connection dialog was
            // already hidden.
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Runs on a worker thread through Task.Run. Returns null when the send/receive process
        /// failed or no message came back. Otherwise it returns the message's InventoryCollection,
        /// even when the server reported an error code, after showing a toaster with the error or
        /// with the result code.
        /// </summary>
        private List<InventoryEntity> LoadInventoriesFromEllevik()
        {
            List<InventoryEntity> inventoryCollectionReceived = null;
            InventoryMessageFactory loadInvMsgFactory         = new InventoryMessageFactory();

            InventoryEntityCollectionGetMessage invReceived  = loadInvMsgFactory.LoadInventory();

            if(loadInvMsgFactory.SendProcessOk)
            {
                if(invReceived != null)
                {
                    // An error counts only when ReturnedError exists and has a code; its message
                    // is shown before the code when present.
                    if((invReceived.ReturnedError != null) && (invReceived.ReturnedError.HasErrorCode))
                    {
                        if (invReceived.ReturnedError.HasErrorMessage)
                        {
                            DisplayErrorToaster(invReceived.ReturnedError.Message + ". Code Erreur :" + invReceived.ReturnedError.Code);
                        }
                        else
                        {
                           DisplayErrorToaster("Erreur retourné par Ellevik. Code Erreur :" + invReceived.ReturnedError.Code);
                        }
                    }
                    else
                    {    

                       if(string.IsNullOrEmpty(invReceived.Message))
                       {
                          DisplayInfoToaster("Succés. Code : " + invReceived.ResultCode);
                       }
                       else
                       {
                          DisplayInfoToaster(invReceived.Message + ". Code : " + invReceived.ResultCode);
                       }
                    }

                    inventoryCollectionReceived = invReceived.InventoryCollection;
                }
            }
            else
            {
                if(!string.IsNullOrEmpty(loadInvMsgFactory.ErrorMessage))
                {
                DisplayErrorToaster(loadInvMsgFactory.ErrorMessage);
                }
                else
                {
                DisplayErrorToaster("Erreur durant processus envoie/reception");
                }

                inventoryCollectionReceived = null;
            }

            return inventoryCollectionReceived;
        }
        /// <summary>
        /// Returns every inventory saved for the current CodeMag and ServerId, or null after a
        /// toaster when the manager does not exist yet or the query throws.
        /// </summary>
        private List<InventoryEntity> LoadInventoriesFromLocalBD()
        {
            List<InventoryEntity> inventoryCollectionInLocalBD = null;

             try
             {
                 //on récupére les inventaires en local
                 inventoryCollectionInLocalBD = DbInventoryManager.GetAll((i) => (i.CodeMag == CodeMag) && (i.ServerId == ServerId));
             }
             catch(NullReferenceException n)
             {
                DisplayErrorToaster("Erreur durant la récupération des inventaires, le getionnaire de base de données n'est pas instancié");
             }
             catch(Exception ex)
             {
                DisplayErrorToaster("Erreur durant la récupération des inventaires en BD");
             }

            return inventoryCollectionInLocalBD;
        }

        /// <summary>
        /// Refreshes the tapped model from its local row, asks for confirmation before a first
        /// download, saves the inventory locally if it has no row yet, then stores it as
        /// SelectedInventory and asks the navigator to go next. Declining leaves
        /// SelectedInventoryCode set but SelectedInventory and the page unchanged.
        /// </summary>
        private async void OnInventorySelected(InventoryModel imInvTapped)
        {
            bool bIsInDb              = false;
            bool bUserConfirmedLoad   = true;
            string sConfirmationMsg   = string.Empty;
            string sTitlePopUp        = "ATTENTION Temps de chargement long";
            string sOk                = "Continuer";
            string sCancel            = "Annuler";
            InventoryEntity invInBd   = null;

            //On convertit la sélection de l'utilisateur
            if (imInvTapped != null)
            {
                sConfirmationMsg = "Les éléments de l'inventaire " + imInvTapped.Code + " vont être téléchargés. Cela peut prendre quelques minutes en fonction du nombre d'éléments à télécharger. Voulez-vous continuer ?";

                //On identifie le code de l'inventaire choisi par l'utilisateur
                this.SelectedInventoryCode = Convert.ToInt32(imInvTapped.Code);

                //on test sil'inventaire comporte déjà des lignes en BD
                invInBd = GetInventorySavedInBd(SelectedInventoryCode);
                // A saved row wins over the displayed values: CopyFromEntity refreshes the model,
                // so the IsLoaded test below reflects the database.
                if (invInBd != null)
                {
                    imInvTapped.CopyFromEntity(invInBd);
                    bIsInDb = true;
                }

                // Already loaded inventories skip the confirmation, since bUserConfirmedLoad
                // starts true.
                if (!imInvTapped.IsLoaded)
                {
                    bUserConfirmedLoad = await UserDialogs.Instance.ConfirmAsync(sConfirmationMsg, sTitlePopUp, sOk, sCancel);
                }

                //Si l'utilisateur a accepté on sauvegard en local et on charge les éléments
                if (bUserConfirmedLoad)
                {
                    // Only inventories without a local row are saved here; the model overload
                    // finds or builds the entity and writes its Id back to the model.
                    if (!bIsInDb)
                    {
                        try
                        {
                            //On sauvegard en local l'inventaire
                            if (await Task.Run<bool>(() => SaveInventoryInLocalDb(imInvTapped)))
                            {
                                DisplayInfoToaster("Inventaire séléctionné bien enregistré. Code inventaire : " + selectecInventoryCode);
                            }
                            else
                            {
                                DisplayErrorToaster("Impossible d'enregistrer en local l'inventaire séléctionné. Code inventaire : " + selectecInventoryCode);
                            }
                        }
                        catch (ArgumentNullException aen)
                        {
                            DisplayErrorToaster("Impossible de sauvegarder l'inventaire car " + aen.ParamName + " n'est pas insntancié");
                        }
                        catch (ArgumentException ae)
                        {
                            DisplayErrorToaster(ae.Message);
                        }
                        catch (Exception ex)
                        {
                            DisplayErrorToaster(ex.Message);
                        }
                    }
                    //On sauvegard l'inventaire dans la propriété pour permettre de renseigner l'inventaire cté catalogue et cté magasin.
                    this.SelectedInventory = imInvTapped;
                    //Puis on navigue vers la page de sélection de l'inventaire
                    await Navigator.NotifyNavigation(NavigationCommand.GoNext, this);
                }
            } 
        }

        #endregion
        #region Helpers

        /// <summary>
        /// Header row shown at the top of the list; its text fields serve as column titles, and
        /// InventoryType.Header marks it.
        /// </summary>
        private InventoryModel GetCollectionHeader()
        {
            return new InventoryModel()
            {
                Code          = "Code",
                ActivationDate= "Date",
                ShopName      = "Nom Magasin",
                InventoryType = InventoryType.Header,
            };
        }

        /// <summary>
        /// Empties the current collection first, so a view still bound to the old instance is
        /// cleared, then assigns a fresh collection holding only the header.
        /// </summary>
        private void InitInventoryCollection()
        {
            if(InventoryModelCollection != null)
            {
                InventoryModelCollection.Clear();
            }

            ObservableCollection<InventoryModel> locInventoryModelCollection = new ObservableCollection<InventoryModel>();
            locInventoryModelCollection.Add(GetCollectionHeader()); //Rajout des colonnes en tetes
            InventoryModelCollection = locInventoryModelCollection; //Remplissage de la collection d'inventaires
        }

        private void AddInventoryInModels(InventoryEntity newInventoryEntity)
        {
            // Wraps the entity in a model, subscribes HdlInvMdlEvnt so later status changes are
            // saved, then sets colour, icon and visibility from the current state and filters.
            InventoryModel newInvMdl = new InventoryModel(newInventoryEntity);

            //Rajout des evenements sur la modele d'inventaire
            newInvMdl.PropertyChanged += HdlInvMdlEvnt;
            UpdtInvBckclr(newInvMdl);
            UpdtInvIcon(newInvMdl);
            UpdtVisibilityInv(newInvMdl);

            // Index 1 places the new row just below the header; on an empty collection this Insert
            // throws ArgumentOutOfRangeException, so InitInventoryCollection must run first.
            InventoryModelCollection.Insert(1, newInvMdl); //On rajoute au dessous de l'entete
        }

        /// <summary>
        /// Removes the first model with this code in the current shop and server. With no match,
        /// FirstOrDefault yields null, Remove finds nothing and returns false, and the delete
        /// command reports that as an error.
        /// </summary>
        private bool DeleteInventoryInModel(string codeInv)
        {
            bool bResult = true;
            try
            {
                bResult = InventoryModelCollection.Remove(inventoryModelCollection.Where<InventoryModel>(i => (i.Code == codeInv) &&
                                                                                                             (i.CodeMag == this.CodeMag) &&
                                                                                                             (i.ServerId == this.ServerId)).FirstOrDefault());
            }
            catch(Exception ex)
            {
                bResult = false;
                DisplayErrorToaster("Une erreur s'est produite lors de la suppression de l'inventaire à l'écran");
            }

            return bResult;
        }

        /// <summary>
        /// Returns the local row for this code in the current scope, or null for a negative code,
        /// no match or a caught error, so the -1 sentinel is never queried.
        /// </summary>
        private InventoryEntity GetInventorySavedInBd(int invEntCode)
        {
            InventoryEntity inventory = null;

            if(invEntCode >= 0) 
            {
                try
                {
                    //Récupération inventaire en BD
                    inventory = DbInventoryManager.GetAll((i) => (i.Code == invEntCode) &&
                                                                 (i.CodeMag == this.CodeMag) &&
                                                                 (i.ServerId == this.ServerId)).FirstOrDefault();
                }
                catch (NullReferenceException n)
                {
                    DisplayErrorToaster("Géstionnaire de base de données pas instancié");
                }
                catch (Exception ex)
                {
                    DisplayErrorToaster("Erreur durant la récupération de l'inventaire en BD. Code inv : " + invEntCode);
                }
            }

            return inventory;
        }

        /// <summary>
        /// Saves an entity. A code of -1 is refused with ArgumentException, and a failed SaveData
        /// throws instead of returning false, so the caller gets either true or an exception.
        /// </summary>
        private bool SaveInventoryInLocalDb(InventoryEntity inv)
        {
            bool bResult = false;

            if (inv.Code == -1)
            {
                throw new ArgumentException("L'inventaire à sauvegarder n'a pas de code inventaire renseigné, il est impossible de le sauvegarder");
            }

            // An entity without a local Id, such as one received from the server, is replaced by
            // the existing row with the same code, taking over only IsLoaded, NbrItems and
            // IsSynchronized; its other values are not saved. With no such row, the passed entity
            // is saved as it is.
            if(inv.Id <= 0)
            {
                InventoryEntity locInv = GetInventorySavedInBd(inv.Code);
                if (locInv != null)
                {
                    locInv.IsLoaded = inv.IsLoaded;
                    locInv.NbrItems = inv.NbrItems;
                    locInv.IsSynchronized = inv.IsSynchronized;

                    inv = locInv;
                }
            }

            //On sauvegard ou met à jours l'inventaire en BD
            //On ne vérifie pas si la ligne en BD et la ligne en param sont différentes car on s'assure lors de la récup de la ligne en BD
            //que l'inventaire sauvegardé à les memes caractéristiques que l'inventaire à sauvegarder
            if (DbInventoryManager.SaveData(inv) > 0)
            {
                bResult = true;
            }
            else
            {
                throw new Exception("Une erreur s'est produite lors de la sauvegarde de l'inventaire code : " + inv.Code);
            }

            return bResult;
        }
        /// <summary>
        /// Model counterpart: looks up the row by the code parsed from the string, creates an
        /// entity from the model when none exists, otherwise updates the three status fields, then
        /// saves. Like the entity overload, it returns true or throws.
        /// </summary>
        private bool SaveInventoryInLocalDb(InventoryModel InvModel)
        {
            bool bResult = false;
            InventoryEntity locInv;

            if (InvModel.Code == "-1")
            {
                throw new ArgumentException("L'inventaire à sauvegarder n'a pas de code inventaire renseigné, il est impossible de le sauvegarder");
            }

            locInv = GetInventorySavedInBd(Convert.ToInt32(InvModel.Code));
            if (locInv == null)
            {
                locInv = new InventoryEntity(InvModel);
            }
            else
            {
                locInv.IsLoaded = InvModel.IsLoaded;
                locInv.NbrItems = InvModel.NbrItems;
                locInv.IsSynchronized = InvModel.IsSynchronized;
            }

            //On sauvegard ou met à jours l'inventaire en BD
            //On ne vérifie pas si la ligne en BD et la ligne en param sont différentes car on s'assure lors de la récup de la ligne en BD
            //que l'inventaire sauvegardé à les memes caractéristiques que l'inventaire à sauvegarder
            if (DbInventoryManager.SaveData(locInv) > 0)
            {
                // Copies the saved entity's Id onto the model, keeping model and row paired; the
                // delete command later uses this Id to remove the inventory's lines.
                InvModel.Id = locInv.Id;
                bResult = true;
            }
            else
            {
                throw new Exception("Une erreur s'est produite lors de la sauvegarde du model d'inventaire code : " + locInv.Code);
            }

            return bResult;
        }

        /// <summary>
        /// Deletes every inventory row with this code in the current scope on a worker thread. A
        /// false result from DeleteAll gives false without a toaster, while any exception shows one
        /// and also gives false.
        /// </summary>
        private async Task<bool> DeleteInvFromDB(Int32 code)
        {
            bool bResult = true;

            //On supprime en BD
            try
            {
                if (!await Task.Run<bool>(() => DbInventoryManager.DeleteAll((i) => (i.Code == code) &&
                                                                                     (i.CodeMag == this.CodeMag) && 
                                                                                     (i.ServerId == this.ServerId))))
                {
                    //On affiche l'erreur
                    bResult = false;
                }
            }
            catch (OperationCanceledException oc)
            {
                DisplayErrorToaster("Erreur durant la suppression d'un inventaire");
                bResult = false;
            }
            catch (NullReferenceException nl)
            {
                DisplayErrorToaster("Erreur durant la suppression d'un inventaire, le gestionnaire de base de données n'est pa intancié");
                bResult = false;
            }
            catch (Exception ex)
            {
                DisplayErrorToaster("Erreur durant la suppression d'un inventaire");
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Deletes the lines of one inventory by its local Id. Zero deleted rows counts as failure,
        /// as does any exception, which also shows a toaster.
        /// </summary>
        private async Task<bool> DeleteItmsFromDB(int iIdParent)
        {
            bool bResult = true;

            //On supprime en BD
            try
            {
                if (await Task.Run<int>(() => DbInventoryItemyManager.DeleteAllItems(iIdParent)) == 0)
                {
                    bResult = false;
                }
            }
            catch (OperationCanceledException oc)
            {
                DisplayErrorToaster("Erreur durant la suppression d'un inventaire");
                bResult = false;
            }
            catch (NullReferenceException nl)
            {
                DisplayErrorToaster("Erreur durant la suppression d'un inventaire, le gestionnaire de base de données n'est pa intancié");
                bResult = false;
            }
            catch (Exception ex)
            {
                DisplayErrorToaster("Erreur durant la suppression d'un inventaire");
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Blocks on the action sheet through Result; PopUpMenuCmd calls it through
        /// Task.Factory.StartNew. A null or empty answer gives Unknown, the delete entry gives
        /// Delete, and any other non-empty answer gives Return.
        /// </summary>
        private UserChoises ShowInventoryPopUpMenu()
        {
            string sResult            = null;
            string sDeleteTitle       = "Supprimer cet inventaire";
            UserChoises appUserChoise = UserChoises.Unknown;

            sResult = UserDialogs.Instance.ActionSheetAsync("Choisissez une action", "Retour", null, null, sDeleteTitle).Result;

            if (!String.IsNullOrEmpty(sResult))
            {
                if (sResult == sDeleteTitle)
                {
                    appUserChoise = UserChoises.Delete;
                }
                else
                {
                    appUserChoise = UserChoises.Return;
                }
            }

            return appUserChoise;
        }

        /// <summary>
        /// Sorts by EvaluatePrioriyInList ascending and assigns a new collection, which raises the
        /// collection change notification. OrderBy is stable, so models with equal priority keep
        /// their current relative order.
        /// </summary>
        private void OrderInventory()
        {
             var orderedCollect = from invModel in InventoryModelCollection orderby invModel.EvaluatePrioriyInList() ascending
                                  select invModel;

             InventoryModelCollection = new ObservableCollection<InventoryModel>(orderedCollect);
        }

        #region Helpers

        /// <summary>
        /// Writes a displayed model's status changes back to the database as they happen. IsLoaded
        /// and IsValid also recolour the row and re-sort the list, IsSynchronized swaps the icon,
        /// and NbrItems only saves. Other property names are ignored.
        /// </summary>
        private void HdlInvMdlEvnt(Object sender, PropertyChangedEventArgs arg)
        {
            if ((sender != null) && (arg != null))
            {
                try
                {
                    if (arg.PropertyName == "IsLoaded")
                    {
                        SaveInventoryInLocalDb((InventoryModel)sender);
                        UpdtInvBckclr((InventoryModel)sender);
                        OrderInventory();
                    }
                    else if (arg.PropertyName == "IsValid")
                    {
                        SaveInventoryInLocalDb((InventoryModel)sender);
                        UpdtInvBckclr((InventoryModel)sender);
                        OrderInventory();
                    }
                    else if (arg.PropertyName == "IsSynchronized")
                    {
                        SaveInventoryInLocalDb((InventoryModel)sender);
                        UpdtInvIcon((InventoryModel)sender);
                    }
                    else if (arg.PropertyName == "NbrItems")
                    {
                        SaveInventoryInLocalDb((InventoryModel)sender);
                    }
                }
                catch (SQLiteException sl)
                {
                    DisplayErrorToaster(string.Format("Erreur Sqlite. Message : {0}. Result {1}", sl.Message, sl.Result));
                }
                catch (ArgumentNullException aen)
                {
                    DisplayErrorToaster("Impossible de sauvegarder l'inventaire car " + aen.ParamName + " n'est pas insntancié");
                }
                catch (ArgumentException ae)
                {
                    DisplayErrorToaster(ae.Message);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            else
            {
                DisplayErrorToaster("Impossible de gérér l'évenement du model d'inventaire car les arguments sont null");
            }
        }

        /// <summary>
        /// Colour priority: an invalid inventory is gray whatever IsLoaded says, a valid loaded one
        /// is light green, and a valid one that is not loaded is white. Example: IsValid true and
        /// IsLoaded false give white.
        /// </summary>
        private void UpdtInvBckclr(InventoryModel inv)
        {
            //Bands de couleurs
            if (inv != null)
            {
                if (inv.IsValid == false)
                {
                    inv.BackgroundColor = Color.Gray;
                }
                else if (inv.IsLoaded == true)
                {
                    inv.BackgroundColor = Color.FromHex("80FF80");
                }
                else
                {
                    inv.BackgroundColor = Color.White;
                }
            }
            else
            {
                throw new ArgumentNullException("Impossible de mettre à jours la couleur de l'inventaire car la référence est null");
            }
        }

        /// <summary>
        /// Sale is tested before rent, so an inventory of both kinds gets the sale icon. The icon
        /// is green when synchronized and dark red otherwise, and an inventory of neither kind gets
        /// none.
        /// </summary>
        private void UpdtInvIcon(InventoryModel inv)
        {
            if(inv != null)
            {
                if(inv.IsInvSale)
                {
                    inv.IconName = inv.IsSynchronized ? "eurogreen" : "eurodarkred";
                }
                else if (inv.IsInvRent)
                {
                    inv.IconName = inv.IsSynchronized ? "skibootgreen" : "skibootdarkred";
                }
                else
                {
                    inv.IconName = string.Empty;
                }
            }
            else
            {
                throw new ArgumentNullException("Impossible de mettre à jours l'icone de l'inventaire car la référence est null");
            }
        }

        /// <summary>
        /// Visible when the filter for its kind is on. Example: with the rent filter off and the
        /// sale filter on, a rent-only inventory is hidden, while one of both kinds stays visible.
        /// A null model is ignored rather than causing an exception.
        /// </summary>
        private void UpdtVisibilityInv(InventoryModel inv)
        {
            if(inv != null)
            {
                inv.IsVisible = ((IsRentChecked && inv.IsInvRent) || (IsSaleChecked && inv.IsInvSale)) ? true : false;
            }
        }
        #endregion

        #endregion
    }
}
