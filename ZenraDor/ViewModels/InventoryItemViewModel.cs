/*
 * Runs an inventory-counting screen. On first open it fetches the selected inventory's items
 * through a message factory and stores them locally in SQLite; on later opens it reads them from
 * that local store. The user then counts items with a hardware scanner, the camera, typed codes or
 * quantity edits, and a synchronize command sends the positive counts back through the same
 * factory. InitializeData must run first: it sets SelectedInventory, creates the two database
 * managers and resets state, and LoadInventoryItemsCmd then rebuilds the visible list. Every
 * counting path saves through UpdateItemInDb, which clears the inventory's synchronized flag, and
 * then moves the item to the top of a short list under a header row with AddInventoryItemInModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Acr.UserDialogs;
using SQLite;
using ZenraDor.Entities.Inventory.Model;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.Inventory.Message;
using ZenraDor.Entities.Inventory;
using ZenraDor.Controllers;
using ZenraDor.Platform.Common.Database;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.Platform.Common.MessageFactory;
using ZenraDor.Helpers;

namespace ZenraDor.ViewModels
{
    /// <summary>
    /// Modèle d'interface d'inventaire des produits
    /// </summary>
   
    public class InventoryItemViewModel : OffLineMenuViewModel, ViewModels.ListEntitySelectorInterfaces.IListEntitySelectorClient
    {
        #region Public Members

        /// <summary>
        /// Gestionnaire de base de données pour les inventaires
        /// </summary>
        public Platform.Common.Database.InventoryDbManager DbInventoryManager { get; set; }

        /// <summary>
        /// Gestionnaire de base de données pour les items d'inventaire
        /// </summary>
        public Platform.Common.Database.InventoryItemDbManager DbItemManager { get; set; }

        /// <summary>
        /// Nbr max d'éléments qu'il peut y avoir dans la liste des produits inventorié
        /// </summary>
        public const int MaxLstElems = 12;

        #endregion

        #region Private Members

        #region Data Menbers

        /// <summary>
        /// Nombre de produits enregistrés dans la base de données 
        /// </summary>
        private int itemsSavedInBdNbr;

        /// <summary>
        /// Nombre de produits inventoriés après le scan du code barre
        /// </summary>
        private int nbInventoriedItems;

        /// <summary>
        /// Ref de l'inventaire sélectionné
        /// </summary>
        private string invSelectCode;

        /// <summary>
        /// Code produit entré par l'utilisateur 
        /// </summary>
        private string inputItemCode;

        /// <summary>
        /// Bool si saisi manuelle activé
        /// </summary>
        private bool isManualInputActivated;

        /// <summary>
        /// Bool si input via scanner activé
        /// </summary>
        private bool isScanInputActivated;

        /// <summary>
        /// Id de l'image du bouton
        /// </summary>
        private string scanModeBtnIcon;

        /// <summary>
        /// Inventaire séléctionné
        /// </summary>
        private InventoryModel selectedInventory;

        /// <summary>
        /// Collection d'inventaires
        /// </summary>
        private ObservableCollection<InventoryItemModel> inventoryItemModelCollection;

        /// <summary>
        /// Collection d'entity dans lesquelles l'utilisateur pourra choisir
        /// </summary>
        private List<BaseEntity> collectionEntityToChooseFrom;

        #endregion

        #region ManualInput Related

        #endregion

        #region Commands

        #endregion

        #endregion

        #region Construct

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="navigationManager">Gestionnaire de navigation</param>
        public InventoryItemViewModel(Controllers.INavigationMediator navigationManager) : 
            base(navigationManager)
        { }

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="navigationManager">Gestionnaire de navigation</param>
        /// <param name="connService">Service de connexion</param>
        public InventoryItemViewModel(Controllers.INavigationMediator navigationManager, IConnectionService connService) : 
            base(navigationManager,connService)
        { }

        #endregion

        #region Properties

        /// <summary>
        /// Inventaire Sélectionné
        /// </summary>
        [DataMember]
        public InventoryModel SelectedInventory
        {
            get { return this.selectedInventory; }
            set {
                // Each setter raises OnPropertyChanged only when the value really changes, so
                // rebinding the same object or value sends no extra notification to the view.
                if (selectedInventory != value)
                {
                    selectedInventory = value;
                    OnPropertyChanged("SelectedInventory");
                }
            }
        }

        /// <summary>
        /// Collection des items de l'inv en cours
        /// </summary>
        [DataMember]
        public ObservableCollection<InventoryItemModel> InventoryItemModelCollection
        {
            get { return inventoryItemModelCollection; }
            set
            {
                if(inventoryItemModelCollection != value)
                {
                    inventoryItemModelCollection = value;
                    OnPropertyChanged("InventoryItemModelCollection");
                }
            }
        }


        /// <summary>
        /// Nombre de produits enregistrés dans la base de données 
        /// </summary>
        [DataMember]
        public int ItemsSavedInBdNbr
        {
            get { return this.itemsSavedInBdNbr; }
            set {
                // ResetData sets this to -1 to mean "not loaded yet". LoadInventoryItems replaces
                // it with the fetched item count or the count stored on SelectedInventory.
                if (itemsSavedInBdNbr != value)
                {
                    itemsSavedInBdNbr = value;
                    OnPropertyChanged("ItemsSavedInBdNbr");
                }
            }
        }

        /// <summary>
        /// Nombre de produits inventoriés après le scan du code barre
        /// </summary>
        [DataMember]
        public int NbInventoriedItems
        {
            get { return this.nbInventoriedItems; }
            set
            {
                // Holds the sum of all counted quantities, not the number of distinct items. The
                // commands move it by the same delta they apply to an item, and
                // GetNbrInventoriedItems can set it to -1 when the sum cannot be read.
                if (nbInventoriedItems != value)
                {
                    nbInventoriedItems = value;
                    OnPropertyChanged("NbInventoriedItems");
                }
            }
        }

        /// <summary>
        /// Code inventaire séléctionné
        /// </summary>
        [DataMember]
        public string InvSelectCode
        {
            get { return this.invSelectCode; }
            set {
                // Copied from SelectedInventory.Code in ResetData. SynchronizeInventory parses it
                // with Convert.ToInt32, so it has to hold a numeric code by the time a sync runs.
                if (invSelectCode != value)
                {
                    invSelectCode = value;
                    OnPropertyChanged("InvSelectCode");
                }
            }
        }

        /// <summary>
        /// Code produit entré par l'utilisateur 
        /// </summary>
        [DataMember]
        public string InputItemCode
        {
            get { return this.inputItemCode; }
            set {
                // The scanner, the camera, the selector page and the quantity command all write
                // this before CheckItemInBd runs, and CheckItemInBd reads the backing field
                // directly.
                if (inputItemCode != value)
                {
                    inputItemCode = value;
                    OnPropertyChanged("InputItemCode");
                }
            }
        }

        /// <summary>
        /// Bool si saisi manuelle activé
        /// </summary>
        [DataMember]
        public bool IsManualInputActivated
        {
            get { return this.isManualInputActivated; }
            set {
                // OnScanModeChanged keeps this flag and IsScanInputActivated opposite to each
                // other; ResetData starts the screen in scan mode.
                if (isManualInputActivated != value)
                {
                    isManualInputActivated = value;
                    OnPropertyChanged("IsManualInputActivated");
                }
            }
        }

        /// <summary>
        /// Bool si input via scanner activé
        /// </summary>
        [DataMember]
        public bool IsScanInputActivated
        {
            get { return this.isScanInputActivated; }
            set {
                // The title-tap command's can-execute predicate reads this flag, so tapping the
                // title is allowed only while scan input is active.
                if (isScanInputActivated != value)
                {
                    isScanInputActivated = value;
                    OnPropertyChanged("IsScanInputActivated");
                }
            }
        }

        /// <summary>
        /// Id de l'image du bouton
        /// </summary>
        [DataMember]
        public string ScanModeBtnIcon
        {
            get { return this.scanModeBtnIcon; }
            set {
                // ResetData and OnScanModeChanged set this to one of two image names:
                // "Keyboard.png" in scan mode and "Barcode.png" in manual mode.
                if (scanModeBtnIcon != value)
                {
                    scanModeBtnIcon = value;
                    OnPropertyChanged("ScanModeBtnIcon");
                }
            }
        }
        #endregion

        #region Others Members



        /// <summary>
        /// Entry pour la saisi manuel 
        /// </summary>
        public Entry ManualInputEntry { get; internal set; }

        #endregion

        #region Commands

        /// <summary>
        /// Commande pour l'appui du bouton de chargement des éléments inventoriés
        /// </summary>
        public ICommand LoadInventoryItemsCmd { get; set; }

        /// <summary>
        /// Commande pour l'appui du bouton de synchro des produits inventoriés
        /// </summary>
        public ICommand SynchronizeInventoryCmd { get; set; }

        /// <summary>
        /// Commande pour l'appui du bouton de vérif d'un item en bd
        /// </summary>
        public ICommand CheckItemInBdCmd { get; set; }

        /// <summary>
        /// Commande pour l'appui du bouton pour changer le mode de scan
        /// </summary>
        public ICommand ChangeScanModeCmd { get; set; }

        /// <summary>
        /// Commande pour l'appui du bouton pour lancer la camera
        /// </summary>
        public ICommand StartCameraCmd { get; set; }

        /// <summary>
        /// Commande permettant de décrementer la quantité d'inventaire d'un item
        /// </summary>
        public ICommand MinusItemCmd { get; set; }

        /// <summary>
        /// Commande permettant d'incrémenté la quantité d'inventaire d'un item
        /// </summary>
        public ICommand PlusItemCmd { get; set; }

        /// <summary>
        /// Commande permettant de changer la quantité d'inventaire d'un item
        /// </summary>
        public ICommand QuantiteItemCmd { get; set; }

        #endregion

        #region Overrides

        /// <summary>
        /// Bind des command
        /// </summary>
        protected override void BindCommands()
        {
            // The base class binds its own commands first. The assignments below then set this
            // screen's commands, including TitleTapedCommand.
            base.BindCommands();

            // ResetData runs before the load so the title, the input mode and the counters return
            // to their start values before the list and the counts are rebuilt.
            LoadInventoryItemsCmd = new Command(async () =>
            {
                ResetData();

                await LoadInventoryItems();

            });

            SynchronizeInventoryCmd = new Command(async () =>
            {
                (bool, string) connResult = (false, string.Empty);

                // Only an unsynchronized inventory is sent. Any successful count change in
                // UpdateItemInDb sets IsSynchronized back to false, which enables the command
                // again.
                if (!SelectedInventory.IsSynchronized)
                {
                    // When no connection is active, one reconnection to the previous connection is
                    // tried. connResult keeps the error text, which is shown below if the
                    // connection still fails.
                    if (!connHelper.IsConnected())
                    {
                        UserDialogs.Instance.ShowLoading("Connexion en cours...");
                        connResult = await connHelper.TryConnectionToPreviousAsync();
                        UserDialogs.Instance.HideLoading();
                    }

                    if (connHelper.IsConnected())
                    {
                        UserDialogs.Instance.ShowLoading("Synchro en cours...");
                        // SynchronizeInventory is synchronous, so it runs on a task started with
                        // Task.Factory.StartNew while the loading dialog is shown. It returns true
                        // only when the remote call reports no error code.
                        if (await Task.Factory.StartNew<bool>(SynchronizeInventory))
                        {
                            try
                            {
                                // An exception raised while setting the flag is shown in an error
                                // toaster instead of escaping the command.
                                SelectedInventory.IsSynchronized = true;
                            }
                            catch (Exception eEx)
                            {
                                DisplayErrorToaster(eEx.Message);
                            }
                        }
                        UserDialogs.Instance.HideLoading();
                    }
                    else if (!string.IsNullOrEmpty(connResult.Item2))
                    {
                        DisplayErrorToaster(connResult.Item2);
                    }
                    else
                    {
                        DisplayErrorToaster("Vous êtes hors connexion");
                    }
                }
                else
                {
                    DisplayInfoToaster("Cet inventaire est déjà synchronisé");
                }
            });

            // The bool argument is true for scanner and camera reads and false for typed input. If
            // manual mode is on, OnScanModeChanged switches back to scan mode without clearing
            // InputItemCode, so the typed code is still checked.
            CheckItemInBdCmd = new Command<bool>(async (e) =>
            {
                if (IsManualInputActivated)
                {
                    OnScanModeChanged();
                }

                await CheckItemInBd(e);
            }, e => true);

            // Tapping the title toggles the input mode. Because the predicate requires scan mode,
            // the tap can only switch into manual mode.
            this.TitleTapedCommand = new Command(() =>
            {
                OnScanModeChanged();

            }, () => IsScanInputActivated);

            ChangeScanModeCmd = new Command(() =>
            {
                OnScanModeChanged();
            });

            StartCameraCmd = new Command(() =>
            {
                // Only requests the camera page. The code that is read comes back later through
                // OnReadCamera.
                ActiveCamera();
            });

            // The argument is the database id of the item. A count of 0 is left untouched, so a
            // quantity never goes negative. The list and the counter change only after the save
            // succeeds; for example, 3 becomes 2 and NbInventoriedItems goes from 10 to 9.
            MinusItemCmd = new Command<int>(async (int iIdItm) =>
            {
                InventoryItemEntity invItm = null;
                invItm = DbItemManager.GetById(iIdItm);
                if(invItm != null)
                {
                    if(invItm.TotalNumber > 0)
                    {
                        invItm.TotalNumber--;
                        if(UpdateItemInDb(invItm))
                        {
                            AddInventoryItemInModel(invItm);
                            NbInventoriedItems--;
                        }
                    }
                }
                else
                {
                    DisplayErrorToaster("Elément introuvable malgrès son ID " + iIdItm.ToString());
                }
            });

            PlusItemCmd = new Command<int>(async (int iIdItm) =>
            {
                InventoryItemEntity invItm = null;
                invItm = DbItemManager.GetById(iIdItm);
                if (invItm != null)
                {
                    // A sale inventory always allows an increment. A rent inventory allows it for
                    // IsBanalise items, and for other items only from 0 to 1, so a non-IsBanalise
                    // rental item is counted at most once. CheckItemInBd applies the same rule.
                    if (SelectedInventory.IsInvSale
                        || (SelectedInventory.IsInvRent && invItm.IsBanalise)
                        || (SelectedInventory.IsInvRent && !invItm.IsBanalise && invItm.TotalNumber == 0))
                    {
                        invItm.TotalNumber++;
                        if (UpdateItemInDb(invItm))
                        {
                            AddInventoryItemInModel(invItm);
                            NbInventoriedItems++;
                        }
                    }                        
                }
                else
                {
                    DisplayErrorToaster("ATTENTION : élément introuvable malgrès son ID " + iIdItm.ToString());
                }
            });

            // Asks for a new quantity for one item. ShowQuantitePopUpMenu returns "-1" on cancel
            // and "-2" on OK with empty text, and both are ignored. Typed text can also end with a
            // scanned barcode, which is handled first.
            QuantiteItemCmd = new Command<int>(async (int iIdItm)  => 
                {
                    int    iItmNewQt        = 0;
                    int    iItmDiffence     = 0;
                    int    lengthInv        = 0;
                    int    iLenthCut        = 0;
                    string snewQuantite     = string.Empty;
                    string sStrToDisplay    = string.Empty;
                    string sFirstPart       = string.Empty;
                    string sEanItemSecond   = string.Empty;
                    InventoryItemEntity InvItmEntity = DbItemManager.GetById(iIdItm);
                    if (InvItmEntity != null )
                    {

                        sStrToDisplay = string.Format("{0}/{1}", InvItmEntity.ProductCode, InvItmEntity.SizeValue);
                        snewQuantite = await ShowQuantitePopUpMenu(InvItmEntity.TotalNumber, sStrToDisplay);

                        if(!string.IsNullOrEmpty(snewQuantite) && snewQuantite != "-1" && snewQuantite != "-2")
                        {
                            //Il peux premièrement valider un code-barre
                            lengthInv = snewQuantite.Length;
                            // When the text has 13 or more characters, its last 13 are tested as
                            // an EAN-13 and the characters in front become the quantity. For
                            // example, "2" followed by a 13-digit code gives iLenthCut 1,
                            // sFirstPart "2" and the code in sEanItemSecond.
                            if (lengthInv >= 13)
                            {
                                iLenthCut = lengthInv - 13;
                                sFirstPart = snewQuantite.Remove(iLenthCut);
                                sEanItemSecond = snewQuantite.Remove(0, iLenthCut);
                                // IsCodeEAN13 takes the code by ref, so the value used below is
                                // whatever the helper leaves in sEanItemSecond.
                                if(BarcodeHelper.IsCodeEAN13(ref sEanItemSecond))
                                {
                                    if (!string.IsNullOrEmpty(sFirstPart))
                                    {
                                        if (InvItmEntity.Ean13 == sEanItemSecond && int.TryParse(sFirstPart, out int iFirstPart))
                                        {
                                            // When the scanned code is this item's own Ean13, the
                                            // typed prefix is raised by one, so a prefix of 2
                                            // becomes 3.
                                            sFirstPart = Convert.ToString(iFirstPart + 1);
                                        }                                        
                                    }

                                    // The scanned code is counted through the normal manual
                                    // lookup. The entity is then reloaded because that lookup may
                                    // have changed its TotalNumber, and the difference below must
                                    // start from the stored value.
                                    InputItemCode = sEanItemSecond;
                                    await CheckItemInBd(false);
                                    InvItmEntity = DbItemManager.GetById(iIdItm);
                                    DisplayWarningToaster("Attention, vous avez scanné un code barre alors que vous étiez entrain de changer la quantité inventoriée.");
                                    // With exactly 13 characters the prefix is empty, so the
                                    // quantity step below is skipped and only the scanned code is
                                    // counted.
                                    snewQuantite = sFirstPart;
                                }
                            }

                            if (!string.IsNullOrEmpty(snewQuantite))
                            {
                                try
                                {
                                    // Allowing at most five characters caps the value at 99999,
                                    // which keeps the conversion inside the int range. A negative
                                    // entry such as "-5" is stopped by the >= 0 check, and text
                                    // that is not a number falls into the general catch.
                                    if(snewQuantite.Length <= 5)
                                    {
                                        iItmNewQt = Convert.ToInt32(snewQuantite);
                                        if(iItmNewQt >= 0)
                                        {
                                            // The delta is taken before the assignment, so
                                            // changing a count from 4 to 10 adds 6 to
                                            // NbInventoriedItems, and changing it from 10 to 4
                                            // subtracts 6.
                                            iItmDiffence = iItmNewQt - InvItmEntity.TotalNumber;

                                            InvItmEntity.TotalNumber = iItmNewQt;

                                            if (UpdateItemInDb(InvItmEntity))
                                            {
                                                AddInventoryItemInModel(InvItmEntity);
                                                NbInventoriedItems += iItmDiffence;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        DisplayErrorToaster("Attention le nombre est trop grand");
                                    }
                                    
                                }
                                catch (System.OverflowException)
                                {
                                    DisplayErrorToaster("Le nombre indiquer est trop grand !");
                                }
                                catch (System.IndexOutOfRangeException)
                                {
                                    DisplayErrorToaster("La chaine de caractère a été utilisée avec un index hors de son rang");
                                }
                                catch (Exception eEx)
                                {
                                    DisplayErrorToaster("Une erreur est survenue lors de la récupération de la valeur : " + eEx.Message);
                                }
                            }

                        }
                    }
                    else
                    {
                        DisplayErrorToaster("Erreur, impossible de retrouver cet ean13 en base de données");
                    }
                }, (int iIdItm) =>
                {
                    // The predicate loads the item from the database each time it is evaluated.
                    // Editing the quantity is allowed only for sale inventories, or for IsBanalise
                    // items in a rent inventory, and never when the inventory or the item is
                    // missing.
                    bool canExec = false;
                    InventoryItemEntity invItm = null;
                    invItm = DbItemManager.GetById(iIdItm);
                    if(SelectedInventory != null && invItm != null)
                    {
                        canExec = SelectedInventory.IsInvSale || (SelectedInventory.IsInvRent && invItm.IsBanalise);
                    }
                    return canExec;
                });

        }

        /// <summary>
        /// Réinitialisation des membres data
        /// </summary>
        public override void ResetData()
        {
            // The base state is reset first, then this screen's state: scan mode on, an empty
            // code, -1 items saved as the "not loaded" value, and zero counted.
            base.ResetData();

            ScanModeBtnIcon = "Keyboard.png";
            IsManualInputActivated = false;
            IsScanInputActivated = true;
            Title = "Liste des items d'inventaire";
            InputItemCode = "";
            ItemsSavedInBdNbr = -1;
            NbInventoriedItems = 0;

            // InvSelectCode is refreshed only when an inventory is selected; otherwise it keeps
            // its previous value.
            if(SelectedInventory != null)
            {
                InvSelectCode = SelectedInventory.Code;
            }
        }

       /// <summary>
       /// Initialisation des données
       /// </summary>
       /// <param name="dbConnector">Connexion db</param>
       /// <param name="iInventorySelected">inventaire sélectionné</param>
        internal void InitializeData(SQLiteConnection dbConnector, InventoryModel iInventorySelected)
        {

            // A null argument keeps the inventory that was selected before.
            if (iInventorySelected != null)
            {
                SelectedInventory = iInventorySelected;
            }

            // Each manager is created only once. A later call with a different connection keeps
            // using the managers built from the first connection.
            if (DbInventoryManager == null)
            {
                DbInventoryManager = new InventoryDbManager(dbConnector);
            }

            if (DbItemManager == null)
            {
                DbItemManager = new InventoryItemDbManager(dbConnector);
            }


            ResetData();
        }

        /// <summary>
        /// Initialisation de la collection d'item
        /// </summary>
        private void InitInventoryCollection(bool verbose)
        {

            // The old collection is cleared before it is replaced, so views still bound to it see
            // it empty before the new collection is announced.
            if (InventoryItemModelCollection != null)
            {
                InventoryItemModelCollection.Clear();
            }

            var resultCollection = new ObservableCollection<InventoryItemModel>();

            // The header row sits at index 0. AddInventoryItemInModel inserts at index 1 so that
            // new rows appear just below it.
            resultCollection.Add(GetCollectionHeader());

            InventoryItemModelCollection = resultCollection;
        }

        /// <summary>
        /// Retourne le header de la collection
        /// </summary>
        /// <returns>Header de la collection</returns>
        private InventoryItemModel GetCollectionHeader()
        {
            // Column titles for the list. TotalNumber on the model is text here, which lets the
            // header show "Qte" in the quantity column.
            return new InventoryItemModel()
            {
                Ean13           = "",
                ProductCode     = "Code",
                SizeValue       = "Taille",
                TotalNumber     = "Qte",
                IsHeader = true
            };
        }

        #endregion

        #region Metiers

        /// <summary>
        /// Permet de charger les items d'ineventaire depuis la base de données
        /// </summary>
        public async Task LoadInventoryItems()
        {
            int iCodeInv = 0;
            int iIdParent = 0;

            List<InventoryItemEntity> lInvItemEntity = new List<InventoryItemEntity>();

             // The list is reset to just the header before any data is read, so a failed load
             // leaves an empty list.
             InitInventoryCollection(false);

             UserDialogs.Instance.ShowLoading("Chargement en cours...");


             if (SelectedInventory != null)
             {
                // The inventory code must parse as an int; it is stamped on every fetched item.
                iCodeInv = Convert.ToInt32(SelectedInventory.Code);
                iIdParent = SelectedInventory.Id;

                //Check si renvoie les données depuis le ellevik, sinon renvoie depuis la base de données hors-ligne
                if (!SelectedInventory.IsLoaded)
                {
                    // Returns null on any send failure or remote error code. A successful response
                    // with no items gives a non-null list, which is still saved and marked as
                    // loaded.
                    lInvItemEntity = await LoadInventoryItemFromEllevik();
                    //Si pas null on contiens au moins un élément
                    if (lInvItemEntity != null)
                    {
                        //Assignation de l'id d'inv 
                        foreach (InventoryItemEntity itemEntity in lInvItemEntity)
                        {
                            // Every fetched item is tagged with the inventory's code and Id. The
                            // later lookups and the sync filter on IdParent, so without this tag
                            // the items could not be found.
                            itemEntity.CodeInventaire = iCodeInv;
                            itemEntity.IdParent = iIdParent;
                        }
                        //Enregistrement des items en base de données
                        if (await SaveItemsInBd(lInvItemEntity))
                        {
                            // The fetched count is stored on the inventory together with IsLoaded,
                            // so the next load skips the remote fetch and uses the local path
                            // below.
                            ItemsSavedInBdNbr = lInvItemEntity.Count;

                            try
                            {
                                SelectedInventory.NbrItems = ItemsSavedInBdNbr;
                                SelectedInventory.IsLoaded = true;
                            }
                            catch (Exception eEx)
                            {
                                DisplayErrorToaster(eEx.Message);
                            }

                        }
                    }
                    else
                    {
                        // With no list to show, the screen navigates back. The loading dialog is
                        // still hidden below.
                        await Navigator.NotifyNavigation(NavigationCommand.GoBack, this);
                    }
                }
                else
                {
                    //Load Number of items saved in db
                    ItemsSavedInBdNbr = SelectedInventory.NbrItems;
                    //Get number of items inventoried
                    NbInventoriedItems = await GetNbrInventoriedItems(iIdParent);
                }
             }
             else
             {
                DisplayErrorToaster("Aucun inventaire de séléctionné !");
             }

             UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Permet de charger les éléments d'inventaire en lieu réel
        /// </summary>
        private async Task<List<InventoryItemEntity>> LoadInventoryItemFromEllevik()
        {

            // Both factory calls block, so they run through Task.Run. The method returns a list
            // only when sending succeeded and the reply carries no error code, and returns null in
            // every other case.
            InventoryItemMessageFactory messFact = new InventoryItemMessageFactory();
            InventoryItemGetMessage LoadInvItmMsg = new InventoryItemGetMessage();
            List<InventoryItemEntity> lInvEnt = null;

            if (SelectedInventory.IsInvRent)
            {
                //Chargement des véhicules sur un Thread séparé
                LoadInvItmMsg = await Task.Run(() => messFact.LoadRentInventoryItem(Convert.ToInt32(SelectedInventory.Code)));
            }
            else if (SelectedInventory.IsInvSale)
            {
                //Chargement des produits sur un Thread séparé
                LoadInvItmMsg = await Task.Run(() => messFact.LoadSaleInventoryItem(Convert.ToInt32(SelectedInventory.Code)));
            }
            else
            {
                // For an inventory that is neither rent nor sale, LoadInvItmMsg stays the freshly
                // created empty message and no call is made.
                DisplayErrorToaster("Type d'inventaire pas pris en charge");
            }

            if (messFact.SendProcessOk)
            {
                if (LoadInvItmMsg != null)
                {
                    // A reply with an error code shows the remote message and code, and the method
                    // then returns null.
                    if (LoadInvItmMsg.ReturnedError != null && LoadInvItmMsg.ReturnedError.HasErrorCode)
                    {
                        if (LoadInvItmMsg.ReturnedError.HasErrorMessage)
                        {
                            DisplayErrorToaster(LoadInvItmMsg.ReturnedError.Message + ". Code Erreur :" + LoadInvItmMsg.ReturnedError.Code);
                        }
                        else
                        {
                            DisplayErrorToaster("Erreur retourné par Ellevik. Code Erreur :" + LoadInvItmMsg.ReturnedError.Code);
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(LoadInvItmMsg.Message))
                        {
                            DisplayInfoToaster("Succés. Code : " + LoadInvItmMsg.ResultCode.ToString());
                        }
                        else
                        {
                            DisplayInfoToaster(LoadInvItmMsg.Message + ". Code : " + LoadInvItmMsg.ResultCode.ToString());
                        }

                        // The list is taken only on success, after an information toaster with the
                        // result code.
                        lInvEnt = LoadInvItmMsg.ItemCollection;
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(messFact.ErrorMessage))
                {
                    DisplayErrorToaster(messFact.ErrorMessage);
                }
                else
                {
                    DisplayErrorToaster("Erreur durant processus envoie/reception");
                }

                // After a failed exchange, the reply's item collection is emptied and detached
                // before null is returned.
                if (LoadInvItmMsg != null)
                {
                    LoadInvItmMsg.ItemCollection.Clear();
                    LoadInvItmMsg.ItemCollection = null;
                }
            }

            return lInvEnt;
        }

        /// <summary>
        /// Permet de synchroniser l'inventaire
        /// </summary>
        private bool SynchronizeInventory()
        {
            // iIdParent ends up as SelectedInventory.Id, which is the value the LINQ filter below
            // compares with IdParent.
            int iIdParent = Convert.ToInt32(InvSelectCode);
            iIdParent = SelectedInventory.Id;
            bool isSynchronized = false;

            InventoryItemMessageFactory messFact = new InventoryItemMessageFactory();
            InventoryItemGetMessage syncInvItmMsg = new InventoryItemGetMessage();
            List<InventoryItemEntity> lInvEntity = null;
            List<InvItmToSyncEntity> lInvItmToSync = new List<InvItmToSyncEntity>();

            // GetAll loads every item from every inventory; the query then keeps only this
            // inventory's items with a count above zero. For example, counts of 0, 2 and 5 produce
            // two (Ean13, count) pairs.
            try
            {
                //Récupération des items en base de données
                lInvEntity = DbItemManager.GetAll();

                if (lInvEntity != null)
                {
                    //Récupération des items contenu dans la liste de cet inventaire
                    foreach (InvItmToSyncEntity syncItem in (from invItm in lInvEntity
                                                          where invItm.IdParent == iIdParent
                                                         && invItm.TotalNumber > 0
                                                          select new InvItmToSyncEntity(invItm.Ean13, invItm.TotalNumber)))
                    {
                       lInvItmToSync.Add(syncItem);
                    }

                    // With nothing counted, nothing is sent and the method returns false, so the
                    // inventory stays unsynchronized.
                    if(lInvItmToSync != null && lInvItmToSync.Count > 0)
                    {

                        //Envoi des éléments à synchroniser
                        if (SelectedInventory.IsInvRent)
                        {
                            // The remote call uses the numeric InvSelectCode, while the filter
                            // above uses the local Id.
                            syncInvItmMsg = messFact.SynchInvRent(Convert.ToInt32(InvSelectCode), lInvItmToSync);
                        }
                        else if (SelectedInventory.IsInvSale)
                        {
                            syncInvItmMsg = messFact.SynchInvSale(Convert.ToInt32(InvSelectCode), lInvItmToSync);
                        }
                        else
                        {
                            DisplayErrorToaster("Type d'inventaire pas pris en charge");
                        }

                        //Traitement des erreurs et synchro réussi
                        if (messFact.SendProcessOk)
                        {
                            // isSynchronized becomes true only when sending succeeded and the
                            // reply has no error code. The caller then sets the inventory's
                            // IsSynchronized flag.
                            if (syncInvItmMsg != null)
                            {
                                if (syncInvItmMsg.ReturnedError != null && syncInvItmMsg.ReturnedError.HasErrorCode)
                                {
                                    if(syncInvItmMsg.ReturnedError.HasErrorMessage)
                                    {
                                        DisplayErrorToaster(syncInvItmMsg.ReturnedError.Message + ". Code Erreur :" + syncInvItmMsg.ReturnedError.Code);
                                    }
                                    else
                                    {
                                        DisplayErrorToaster("Erreur retourné par Ellevik. Code Erreur :" + syncInvItmMsg.ReturnedError.Code);
                                    }
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(syncInvItmMsg.Message))
                                    {
                                        DisplayInfoToaster("Synchro réussi. Code : " + syncInvItmMsg.ResultCode.ToString());
                                    }
                                    else
                                    {
                                        DisplayInfoToaster(syncInvItmMsg.Message + ". Code : " + syncInvItmMsg.ResultCode.ToString());
                                    }

                                    isSynchronized = true;
                                }
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(messFact.ErrorMessage))
                            {
                                DisplayErrorToaster(messFact.ErrorMessage);
                            }
                            else
                            {
                                DisplayErrorToaster("Erreur durant processus envoie/reception");
                            }
                        }

                    }
                    else
                    {
                        DisplayErrorToaster("Aucun éléments synchronisable n'a été retrouvé en base de données");
                    }
                        
                    //Si cela renvoie un message d'erreur, alors on attend que l'utilisateur redemande la synchronisation
                            //Sinon cela se synchronisera par la suite
                }
                else
                {
                    DisplayErrorToaster("Une erreur s'est produite durant la récupérations des élements en base de données. Impossible de synchroniser");
                }
            }
            catch (NullReferenceException)
            {
                DisplayErrorToaster("Erreur durant la récupération des données depuis la base de données, le gestionnaire de BD n'est pas instancié");
                isSynchronized = false;
            }
            catch (Exception)
            {
                DisplayErrorToaster("Erreur durant la récupération des données depuis la base de données, avant des les synchroniser");
                isSynchronized = false;
            }

            return isSynchronized;

        }

        /// <summary>
        /// Permet de vérifier si un item est proposé à l'inventaire (dans la base de donnée des inventaires) 
        /// via le code barre
        /// </summary>
        /// <param name="bFromScanner">Bool du process provient du scanner ou non</param>
        /// <returns></returns>
        private async Task CheckItemInBd(bool bFromScanner = false)
        {
            InventoryItemEntity itemFound           = null;
            InventoryItemEntity itemFoundEan13      = null;
            List<InventoryItemEntity> itemsFound    = null;
            string outToaster                       = string.Empty;

            // Reads the backing field set by the scanner, the camera, the selector or typed input.
            // An empty code does nothing.
            if (!string.IsNullOrEmpty(inputItemCode))
            {
                // The exact EAN-13 lookup is tried first. Only typed input falls back to a
                // product-code prefix search; a scanned code that is not found is reported
                // straight away.
                itemFoundEan13 = GetItemByEan13(inputItemCode);

                if (itemFoundEan13 == null)
                {
                    if(!bFromScanner)
                    {
                        //Si pas trouvé on fait une recherche par ref produit 
                        itemsFound = GetItemByProductCode(inputItemCode);
                    }
                    else
                    {
                        outToaster = "Le code barre " + inputItemCode + " ne fait pas parti de l'inventaire";
                    }

                }
                else
                {
                    itemFound = itemFoundEan13;
                }

                //Si trouvé par CodeProduit renvoier la liste des items trouvés
                if (itemsFound != null && itemsFound.Count > 1)
                {
                    var listTypeObj = new List<BaseEntity>();

                    foreach (InventoryItemEntity eEntity in itemsFound)
                    {
                        // Each entry is labelled "size/code" for display in the selector list.
                        eEntity.NameEntity = string.Format("{0}/{1}", eEntity.SizeValue, eEntity.ProductCode);
                        listTypeObj.Add(eEntity);
                    }

                    SetCollectionEntity(listTypeObj);
                    await Navigator.NotifyNavigation(NavigationCommand.ListEntitySelector, this);
                }
                else
                {
                    if (itemsFound != null)
                    {
                        // One match is counted directly. Zero matches produce the "not in
                        // inventory" message.
                        if(itemsFound.Count == 1)
                        {
                            itemFound = itemsFound.FirstOrDefault();
                        }
                        else
                        {
                            outToaster = "Le code " + inputItemCode + " ne fait pas parti de l'inventaire";
                        }
                    }

                    if (itemFound != null)
                    {
                        // Uses the same increment rule as PlusItemCmd. The counter changes only
                        // after the save succeeds.
                        if (SelectedInventory.IsInvSale
                            || (SelectedInventory.IsInvRent && itemFound.IsBanalise)
                            || (SelectedInventory.IsInvRent && !itemFound.IsBanalise && itemFound.TotalNumber == 0))
                        {
                            itemFound.TotalNumber++;
                            if(UpdateItemInDb(itemFound))
                            {
                                AddInventoryItemInModel(itemFound);
                                NbInventoriedItems++;
                            }
                        }
                        else
                        {
                            // An item whose count cannot rise further is still moved to the top of
                            // the list, so the user sees it was recognized.
                            AddInventoryItemInModel(itemFound);
                        }
                        
                    }
                    else
                    {
                        // outToaster can be empty here, for example when the database manager is
                        // missing and neither lookup ran.
                        DisplayErrorToaster(outToaster);
                        //On ajoute dans la liste l'ean13 du produit non trouvé
                        itemFound = new InventoryItemEntity();
                        itemFound.Ean13 = inputItemCode;
                        itemFound.ProductCode = inputItemCode;
                        AddInventoryItemInModel(itemFound);
                    }

                }
                                
            }

        }

        /// <summary>
        /// Ajoute les items d'inventaires dans la liste visuelle 
        /// </summary>
        /// <param name="newInventoryItemEntity">Item</param>
        private void AddInventoryItemInModel(InventoryItemEntity newInventoryItemEntity)
        {
            InventoryItemModel newInvItmToInsert = new InventoryItemModel(newInventoryItemEntity);

            // Any earlier row with the same Ean13 is removed so an item appears only once. The
            // break stops the foreach right after the Remove, because continuing to enumerate the
            // changed collection would throw.
            foreach (InventoryItemModel itmInInvItm in this.InventoryItemModelCollection)
            {
                if (itmInInvItm.Ean13 == newInvItmToInsert.Ean13)
                {
                    this.InventoryItemModelCollection.Remove(itmInInvItm);
                    break;
                }
            }

            // Index 1 places the newest item just below the header at index 0.
            this.InventoryItemModelCollection.Insert(1, newInvItmToInsert);

            // Each add grows the list by at most one, so trimming when it reaches MaxLstElems (12)
            // keeps it at the header plus 10 items. For example, 11 rows plus an insert make 12,
            // and dropping the last row brings it back to 11.
            if (this.InventoryItemModelCollection.Count == MaxLstElems)
            {
                this.InventoryItemModelCollection.RemoveAt(this.InventoryItemModelCollection.Count - 1);
            }
        }

        /// <summary>
        /// Enregistre les items d'inventaire
        /// </summary>
        /// <returns>Succés</returns>
        private async Task<bool> SaveItemsInBd(List<InventoryItemEntity> lInvItemEntity)
        {
            // Runs synchronously despite being async. A negative result from SaveAllData means
            // failure, and zero saved rows still counts as success.
            bool bitemsSavedInBd = false;

            if (lInvItemEntity != null)
            {
                if (DbItemManager != null)
                {
                    int nbrSavedItems = DbItemManager.SaveAllData(lInvItemEntity);
                    if (nbrSavedItems < 0)
                    {
                        DisplayErrorToaster("Erreur lors de l'enregistrement des éléments en BD !");
                    }
                    else
                    {
                        bitemsSavedInBd = true;
                    }
                }
                else
                {
                    DisplayErrorToaster("Impossible d'enregistrer les éléments en local car le gestionnaire de base de données n'est pas instancié");
                }
            }
            else
            {
                DisplayErrorToaster("Une erreur s'est produite lors de l'enregistrement des éléments en base de données");
            }


            return bitemsSavedInBd;
        }

        /// <summary>
        /// Met à jours les items d'inventaire
        /// </summary>
        /// <returns>Succés</returns>
        private async Task<bool> UpdateItemsInBd(List<InventoryItemEntity> lInvItemEntity)
        {
            // Mirrors SaveItemsInBd for bulk updates: a negative result from UpdateAllData is a
            // failure, and any other result is a success.
            bool bitemsSavedInBd = false;

            if (lInvItemEntity != null)
            {
                if (DbItemManager != null)
                {
                    int nbrSavedItems = DbItemManager.UpdateAllData(lInvItemEntity);
                    if (nbrSavedItems < 0)
                    {
                        DisplayErrorToaster("Erreur lors de la mise à jours des éléments en BD !");
                    }
                    else
                    {
                        bitemsSavedInBd = true;
                    }
                }
                else
                {
                    DisplayErrorToaster("Impossible de mettre à jours les éléments en local car le gestionnaire de base de données n'est pas instancié");
                }
            }
            else
            {
                DisplayErrorToaster("Une erreur s'est produite lors de la mise à jours des éléments en base de données");
            }


            return bitemsSavedInBd;
        }

        /// <summary>
        /// Permet d'enregistrer un item d'inventaire en base de données (insertion si il n'y est pas déjà)
        /// </summary>
        /// <param name="InvItemEntity">Entitée à sauvegardé</param>
        /// <returns></returns>
        private bool UpdateItemInDb(InventoryItemEntity InvItemEntity)
        {
            bool updatedInDb = false;
            if (InvItemEntity != null)
            {
                if (DbItemManager != null)
                {
                    // For a single item, a result of zero or less is a failure, which is stricter
                    // than the bulk methods.
                    if (DbItemManager.SaveData(InvItemEntity) <= 0)
                    {
                        DisplayErrorToaster("Erreur lors de la mise à jours de l'article en BD avec code ean13 : " + InvItemEntity.Ean13);
                    }
                    else
                    {
                        try
                        {
                            // A successful save means the local counts differ from what was last
                            // sent, so the inventory is marked unsynchronized. This lets
                            // SynchronizeInventoryCmd send again.
                            if(SelectedInventory.IsSynchronized)
                            {
                                SelectedInventory.IsSynchronized = false;
                            }
                            // True is returned only when the flag step did not throw. Callers
                            // update the list and the counter only in that case.
                            updatedInDb = true;
                        }
                        catch(Exception eEx)
                        {
                            DisplayErrorToaster(eEx.Message);
                        }
                        
                    }
                }
                else
                {
                    DisplayErrorToaster("Impossible de mettre à jours l'artcile en local car le gestionnaire de base de données n'est pas instancié");
                }
            }
            else
            {
                DisplayErrorToaster("Impossible de mettre à jours l'article car il est invalide");
            }

            return updatedInDb;
        }

        /// <summary>
        /// Permet de récupérer un item d inventaire en base de données via un ean13
        /// </summary>
        /// <param name="sEan13">Ean13 de recherche</param>
        /// <returns>Item récupéré depuis la base</returns>
        private InventoryItemEntity GetItemByEan13(string sEan13)
        {

            InventoryItemEntity itemFind    = null;
            // The search covers only the selected inventory's items, through IdParent, and returns
            // the first exact Ean13 match or null.
            int iIdParent                   = SelectedInventory.Id;

            if (!string.IsNullOrEmpty(sEan13))
            {
                if (DbItemManager != null)
                {
                    ///Récupération du total du produit dans la base de données 
                    itemFind = DbItemManager.GetAll(i => i.IdParent == iIdParent && i.Ean13 == sEan13).FirstOrDefault();
                }
                else
                {
                    DisplayErrorToaster("Gestionnaire de base de données pas instancié");
                }

            }

            return itemFind;
        }

        /// <summary>
        /// Permet de récupérer la liste des items d'un inventaire en BD via son Code Produit 
        /// </summary>
        /// <param name="sProductCode">Chaine de caractère du code produit</param>
        /// <returns>Liste des éléments récupérés</returns>
        private List<InventoryItemEntity> GetItemByProductCode(string sProductCode)
        {
            int iterator = 0;
            bool bHasMultipleItems = true;
            List<InventoryItemEntity> invItemEntityList     = null;
            int iIdParent                                   = SelectedInventory.Id;
            string sStrCaseInsensitive                      = string.Empty;

            if (!string.IsNullOrEmpty(sProductCode))
            {
                if (DbItemManager != null)
                {
                    // Both sides are lowercased to make the search case-insensitive, and
                    // StartsWith makes it a prefix match. For example, "ab" matches "AB12" and
                    // "Ab130".
                    sStrCaseInsensitive = sProductCode.ToLower();
                    invItemEntityList = DbItemManager.GetAll(i => i.IdParent == iIdParent && i.ProductCode.ToLower().StartsWith(sStrCaseInsensitive));

                    if (invItemEntityList.Count > 1)
                    {
                        if (invItemEntityList.Count <= 3)
                        {
                            // For rent inventories with two or three matches, the loop compares
                            // neighbouring rows and stops at the first ProductCode that differs.
                            // When they are all the same, only the first row is kept, so the item
                            // is counted without showing the selector.
                            if (SelectedInventory.IsInvRent)
                            {
                                iterator = 0;
                                while (iterator < invItemEntityList.Count - 1 && bHasMultipleItems != false)
                                {
                                    bHasMultipleItems = invItemEntityList[iterator].ProductCode == invItemEntityList[iterator + 1].ProductCode;
                                    iterator++;
                                }

                                if (bHasMultipleItems)
                                {
                                    // Rows are removed from the end down to index 1, so that index
                                    // 0 remains as the single result.
                                    iterator = invItemEntityList.Count - 1;
                                    while (iterator > 0)
                                    {
                                        invItemEntityList.RemoveAt(iterator);
                                        iterator--;
                                    }
                                }
                            }
                        }

                    }

                }
                else
                {
                    DisplayErrorToaster("Gestionnaire de base de données pas instancié");
                }
            }

            return invItemEntityList;
        }

        /// <summary>
        /// Permet de récupérer le nombre d'item inventorié 
        /// </summary>
        /// <param name="iIdParent">Id de l'inventaire</param>
        /// <returns></returns>
        private async Task<int> GetNbrInventoriedItems(int iIdParent)
        {
            int iNbrItemsInv = 0;
            if (DbItemManager != null)
            {
                try
                {
                    // The sum is read on a worker task through Task.Run. Every error path returns
                    // -1, and the caller assigns that value to NbInventoriedItems.
                    iNbrItemsInv = await Task.Run(() => DbItemManager.GetSumOfInventoriedItem(iIdParent));
                }
                catch (System.OverflowException)
                {
                    DisplayErrorToaster("Le total d'éléments inventoriés est trop grand pour être affiché");
                    iNbrItemsInv = -1;
                }
                catch (Exception)
                {
                    DisplayErrorToaster("Une erreur s'est produite lors de la récupération du total d'éléments inventoriés");
                    iNbrItemsInv = -1;
                }

            }
            else
            {
                DisplayErrorToaster("Gestionnaire de base de données pour inventaire itms non instancié");
                iNbrItemsInv = -1;
            }

            return iNbrItemsInv;
        }

        #endregion

        #region SquaredMobileScan Handle

        /// <summary>
        /// Redéfinition de la méthode de lecture de l'inventaire (code barre, QRCode, etc...)
        /// </summary>
        /// <param name="readString">Chaine reçus</param>
        protected override void OnReadScan(string readString)
        {
            //Set the etyr
            InputItemCode = readString;

            //Si read scan, on recherche directement dans la db active
            CheckItemInBdCmd.Execute(true);
        }

        /// <summary>
        /// Handler de changement de mode de Scan
        /// </summary>
        private void OnScanModeChanged()
        {
            // Entering manual mode clears the code so the user types into an empty field.
            // Returning to scan mode keeps the current code.
            IsManualInputActivated = !IsManualInputActivated;

            if (IsManualInputActivated)
            {
                InputItemCode = string.Empty;
                IsScanInputActivated = false;
                ScanModeBtnIcon = "Barcode.png";
            }
            else
            {
                IsScanInputActivated = true;
                ScanModeBtnIcon = "Keyboard.png";
            }
        }

        /// <summary>
        /// Activation de la camera
        /// </summary>
        private void ActiveCamera()
        {
            // The navigation call is not awaited, so the method returns at once. The code that is
            // read arrives later in OnReadCamera.
            Navigator.NotifyNavigation(NavigationCommand.PopupCameraPage, this);

        }

        /// <summary>
        /// Méthode surchargée pour la camera (utiliser ce lecteur là)
        /// </summary>
        /// <param name="readString">String lu</param>
        public override void OnReadCamera(string readString)
        {
            // A camera read is handled like a hardware scan. Execute(true) leaves out the
            // product-code fallback.
            InputItemCode = readString;
            CheckItemInBdCmd.Execute(true);
        }

        /// <summary>
        /// Afficher un menu popup pour changer la quantité de l'élément actuel
        /// </summary>
        /// <param name="sStrToDisplay">Référence de l'item</param>
        /// <param name="qtInvItm">Quantité actuelle de l'item</param>
        /// <returns>Nouvelle quantité</returns>
        private async Task<string> ShowQuantitePopUpMenu(int qtInvItm,string sStrToDisplay)
        {
            // Starts at "-1", the cancel value. An OK with empty text gives "-2", and otherwise
            // the typed text is returned unchanged for the caller to parse.
            string snewQuantite = "-1";

            // The placeholder shows the current quantity. The field starts empty, so pressing OK
            // without typing does not resubmit the old value.
            var result = await UserDialogs.Instance.PromptAsync(new PromptConfig
            {
                Message = "Changer la quantité inventoriéé de " + sStrToDisplay + "\nMaximum 5 chiffres.",
                Placeholder = string.Format("{0}",qtInvItm),
                Text = string.Empty,
                OkText = "Valider",
                CancelText = "Annuler",
                InputType = InputType.Number
            });


            if (result.Ok)
            {
                if(!string.IsNullOrEmpty(result.Text))
                {
                    snewQuantite = result.Text;
                }
                else
                {
                    snewQuantite = "-2";
                }
            }


            return snewQuantite;
        }

        #endregion

        #region ListEntitySelectorInterfaces.IListEntitySelectorClient implementation

        /// <summary>
        /// Récupère la collection d'entité dans laquel l'utilisateur doit choisir
        /// </summary>
        /// <returns>Liste d'entity avec laquel est intitialisée</returns>
        public List<BaseEntity> GetCollectionEntity()
        {
            // Returns the list that CheckItemInBd set just before navigating to the selector page.
            return collectionEntityToChooseFrom;
        }

        /// <summary>
        /// Set la collection dans laquelle l'utilisateur dois choisir
        /// </summary>
        /// <param name="collectionEntity">Collection d'entité dans laquelle l'utilisateur dois choisir</param>
        public void SetCollectionEntity(List<BaseEntity> collectionEntity)
        {
            // The previous list is emptied, then the field is pointed at the caller's list itself
            // rather than a copy.
            if(collectionEntityToChooseFrom != null)
            {
                collectionEntityToChooseFrom.Clear();
            }
            else
            {
                this.collectionEntityToChooseFrom = new List<BaseEntity>();
            }

            this.collectionEntityToChooseFrom = collectionEntity;
        }

        /// <summary>
        /// Test le changement d'entité sélectionnée 
        /// </summary>
        /// <param name="selectedEntity">Entité sélectionnée</param>
        public async Task SetSelectedEntity(BaseEntity selectedEntity)
        {
            InventoryItemEntity selectedItem = null;

            if (selectedEntity != null)
            {
                // The chosen item's Ean13 is put back into InputItemCode, and CheckItemInBd runs
                // again in manual mode. The exact EAN lookup now finds the item and counts it
                // under the usual increment rules.
                selectedItem    = (selectedEntity as InventoryItemEntity);
                this.InputItemCode = selectedItem.Ean13;

                //On recheck pour enregistrer en BD 
                await CheckItemInBd();
            }
            else
            {
                // If nothing was chosen, nothing is counted and only a warning is shown.
                DisplayWarningToaster("Aucun éléments n'a été choisi");
            }

        }

        #endregion
    }

}
