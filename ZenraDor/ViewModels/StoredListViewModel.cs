/*
 * Manages the on-device stored lists behind a filterable, sortable screen. Lists and their items
 * are read from and written to the local database through two managers, and the bound collection
 * always keeps a header row at index 0 with list rows inserted below it. Visibility follows the
 * sale and rent checkboxes, and the name search rebuilds the collection from the database.
 * Synchronization sends unsynchronized visible lists with their items, then lists marked as
 * cancelled, to the server through the message factory, and writes the server's answer back
 * locally. InitializeData must run first, since it creates the database managers that every other
 * path uses.
 */
#region usings

using Acr.UserDialogs;

using ZenraDor.Controllers;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.StoredList;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.Platform.Common.Database;
using ZenraDor.Platform.Common.MessageFactory;

using SQLite;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

#endregion

namespace ZenraDor.ViewModels
{
    #region type defs

    /// <summary>
    /// View model for the stored-lists page, layered on the offline menu base, which supplies
    /// navigation, commands, toasters and the connection check used here.
    /// </summary>
    public class StoredListViewModel : OffLineMenuViewModel
    {
        #region members

        /// <summary>
        /// Prefix typed in the search entry; FilterListCollection only uses it when it is
        /// non-empty.
        /// </summary>
        private string listNameFilter;
        /// <summary>
        /// Entity of the list last chosen for editing or just created; the next page reads it
        /// through this view model.
        /// </summary>
        private StoredListEntity selectedList;
        private ObservableCollection<StoredListModel> storedListModels;
        private bool isRentChecked;
        private bool isSaleChecked;
        /// <summary>
        /// Shop code and server id scope every database query: a list is shown only when its server
        /// id matches and its shop code matches or is null.
        /// </summary>
        private string codeMag;
        private string serverId;

        #endregion

        #region constructors

        public StoredListViewModel(INavigationMediator navigationItem)
            : base(navigationItem)
        {

        }

        public StoredListViewModel(INavigationMediator navigationItem, IConnectionService connService)
            : base(navigationItem, connService)
        {

        }

        #endregion

        #region public accessors

        #region public StoredListsViewModel Items

        /// <summary>
        /// Each bindable property below raises its change notification only when the new value
        /// differs, so assigning the same value again does not refresh the view.
        /// </summary>
        [DataMember]
        public string ListNameFilter
        {
            get
            {
                return this.listNameFilter;
            }
            set
            {
                if (this.listNameFilter != value)
                {
                    this.listNameFilter = value;
                    this.OnPropertyChanged("ListNameFilter");
                }
            }
        }

        [DataMember]
        public StoredListEntity SelectedList
        {
            get
            {
                return this.selectedList;
            }
            set
            {
                if (this.selectedList != value)
                {
                    this.selectedList = value;
                    this.OnPropertyChanged("SelectedList");
                }
            }
        }

        /// <summary>
        /// Id of the list the pop-up menu or the edit command targets; ResetData sets it to -1 when
        /// nothing is selected.
        /// </summary>
        public int SelectedListId { get; set; }

        [DataMember]
        public ObservableCollection<StoredListModel> StoredListModels
        {
            get
            {
                return this.storedListModels;
            }
            set
            {
                if (this.storedListModels != value)
                {
                    this.storedListModels = value;
                    this.OnPropertyChanged("StoredListModels");
                }
            }
        }

        [DataMember]
        public bool IsRentChecked
        {
            get
            {
                return this.isRentChecked;
            }
            set
            {
                if (this.isRentChecked != value)
                {
                    this.isRentChecked = value;
                    this.OnPropertyChanged("IsRentChecked");
                }
            }
        }

        [DataMember]
        public bool IsSaleChecked
        {
            get
            {
                return this.isSaleChecked;
            }
            set
            {
                if (this.isSaleChecked != value)
                {
                    this.isSaleChecked = value;
                    this.OnPropertyChanged("IsSaleChecked");
                }
            }
        }

        [DataMember]
        public string CodeMag
        {
            get
            {
                return this.codeMag;
            }
            set
            {
                if (this.codeMag != value)
                {
                    this.codeMag = value;
                    this.OnPropertyChanged("CodeMag");
                }
            }
        }

        [DataMember]
        public string ServerId
        {
            get
            {
                return this.serverId;
            }
            set
            {
                if (this.serverId != value)
                {
                    this.serverId = value;
                    this.OnPropertyChanged("ServerId");
                }
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Created by InitializeData when still null, so a manager assigned beforehand is kept.
        /// </summary>
        public IDbManager<StoredListEntity> DbListManager { get; set; }

        public IDbManager<StoredListItemEntity> DbItemManager { get; set; }

        #region view commands

        public ICommand SaleCheckChangedCmd { get; set; }

        public ICommand RentCheckChangedCmd { get; set; }
        
        public ICommand SearchEntryFocusedCmd { get; set; }

        public ICommand SearchCmd { get; set; }

        public ICommand SynchroAllListCmd { get; set; }

        public ICommand AddListCmd { get; set; }

        public ICommand EditListCmd { get; set; }

        public ICommand PopUpMenuCmd { get; set; }

        #endregion

        #endregion

        #endregion

        #region public functions

        /// <summary>
        /// Rebuilds the screen from scratch with both checkboxes ticked, so lists of both the sale
        /// and the inventory type match the type filter. The collection is reset to the header
        /// alone before the database rows are added, which keeps the header at index 0.
        /// </summary>
        public override void ResetData()
        {
            base.ResetData();
            this.SelectedListId = -1;
            this.Title = "Listes dynamiques";
            this.IsRentChecked = true;
            this.IsSaleChecked = true;
            this.InitListCollection();
            this.DisplayListCollection();
        }

        /// <summary>
        /// Must be called before any command runs, because ResetData at its end already queries
        /// DbListManager. On a later call the existing managers are reused, and only the shop code
        /// and server id change.
        /// </summary>
        internal void InitializeData(SQLiteConnection dbConnector, string sCodeMag, string sServerId)
        {
            if (this.DbListManager == null)
            {
                this.DbListManager = new StoredListDbManager(dbConnector);
            }
            if (this.DbItemManager == null)
            {
                this.DbItemManager = new StoredListItemDbManager(dbConnector);
            }
            this.CodeMag = sCodeMag;
            this.ServerId = sServerId;
            this.ResetData();
        }

        #endregion

        #region private functions

        /// <summary>
        /// Wires the page commands. Long-running synchronization and the pop-up menu run on worker
        /// threads, and the results are pushed back to the main thread where needed.
        /// </summary>
        protected override void BindCommands()
        {
            base.BindCommands();

            // Clears the previous search text when the entry gains focus.
            this.SearchEntryFocusedCmd = new Command(
                () =>
                {
                    this.ListNameFilter = string.Empty;
                });

            // Ticking or unticking a type box only toggles row visibility and reorders the rows,
            // with no database read.
            this.SaleCheckChangedCmd = new Command(
                () =>
                {
                    this.FilterDisplayedCollectionByType();
                });

            this.RentCheckChangedCmd = new Command(
                () =>
                {
                    this.FilterDisplayedCollectionByType();
                });

            // Starts from the header alone and re-adds matching lists, so rows from a previous
            // search do not remain; verbose mode reports how many lists matched.
            this.SearchCmd = new Command(
                () =>
                {
                    this.InitListCollection();
                    this.FilterListCollection(true);
                });

            // Runs the full synchronization off the UI thread so the loading dialog can show while
            // network calls block.
            this.SynchroAllListCmd = new Command(
                async () =>
                {
                    await Task.Factory.StartNew(() => this.SynchronizeAllList());
                });

            this.AddListCmd = new Command(
                () =>
                {
                    this.AskUserForNewList();
                });

            // The selection is resolved in the can-execute delegate: it reads the tapped row's id,
            // loads the entity and allows navigation only for a visible, non-header row whose
            // entity exists. The execute delegate then only navigates, relying on SelectedList
            // already being set, as CreateNewList does before AskUserForNewList calls
            // Execute(null).
            this.EditListCmd = new Command<object>(
                (selectedItem) =>
                {
                    this.Navigator.NotifyNavigation(NavigationCommand.GoNext, this);
                },
                (selectedItem) =>
                {
                    bool toReturn = false;
                    var item = selectedItem as StoredListModel;
                    if (item != null
                        && !item.IsHeader
                        && item.IsVisible)
                    {
                        this.SelectedListId = Convert.ToInt32(item.Id);
                        this.SelectedList = this.DbListManager.GetById(this.SelectedListId);
                        toReturn = this.SelectedListId >= 0 && this.SelectedList != null;
                    }
                    return toReturn;
                });

            // Stores the row id first, because both the delete and the synchronize branches read
            // SelectedListId after the menu closes.
            this.PopUpMenuCmd = new Command<int>(
                async (iId) =>
                {
                    UserChoises userAnswer = UserChoises.Unknown;

                    this.SelectedListId = iId;

                    // ShowListPopUpMenu waits on the dialog result, so it runs on a worker thread
                    // and is awaited here.
                    userAnswer = await Task.Factory.StartNew(() => this.ShowListPopUpMenu());

                    switch (userAnswer)
                    {
                        case UserChoises.Delete:
                            this.AskUserForDelete(this.SelectedListId);
                            break;
                        case UserChoises.Synchro:
                            await Task.Factory.StartNew(() => this.SynchronizeSelectedList());
                            break;
                    }
                });
        }

        /// <summary>
        /// Prompts for a name, then for a type, and creates the list only when both are given.
        /// Cancelling the name prompt ends the flow, an empty name shows an alert and prompts
        /// again, and cancelling the type sheet creates nothing.
        /// </summary>
        private async void AskUserForNewList()
        {
            string listName = string.Empty;
            string listType = string.Empty;
            PromptConfig promptConfig = new PromptConfig
            {
                Message = "Entrer le nom de la liste",
                Text = string.Empty,
                Placeholder = "Nom",
                OkText = "Valider",
                CancelText = "Annuler",
                InputType = InputType.Name
            };
            PromptResult promptAnsw = await UserDialogs.Instance.PromptAsync(promptConfig).ConfigureAwait(true);
            if (promptAnsw.Ok)
            {
                if (!string.IsNullOrEmpty(promptAnsw.Text))
                {
                    listName = promptAnsw.Text;
                    List<string> actionSheetsCb = new List<string>
                    {
                        "Vente",
                        "Location"
                    };
                    listType = await UserDialogs.Instance.ActionSheetAsync("Sélectionner le type de la liste", "Annuler", null, null, actionSheetsCb.ToArray()).ConfigureAwait(true);
                    if (!string.IsNullOrEmpty(listType) && listType != "Annuler")
                    {
                        // Creating the list changes the bound collection and starts navigation, so
                        // both run on the main thread after the awaited dialogs.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            this.CreateNewList(listName, listType);
                            this.EditListCmd.Execute(null);
                        });
                    }
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync("Veuillez renseigner un nom pour créer la liste.", "Nom liste manquant", null, null).ConfigureAwait(true);
                    this.AskUserForNewList();
                }
            }
        }

        /// <summary>
        /// Builds a new local list stamped with the current shop code and server id, so it passes
        /// the display filter. "Vente" gives the Sale type and any other choice, such as
        /// "Location", gives Inventory, the type matched by the rent checkbox. The raw dates use
        /// the "yyyy-MM-dd HH:mm:ss" text form.
        /// </summary>
        private void CreateNewList(string listName, string listType)
        {
            DateTime newDate = DateTime.Now;
            StoredListEntity newListEntity = new StoredListEntity
            {
                CodeMag = this.CodeMag,
                ServerId = this.ServerId,
                Id = -1,
                CreationDate = newDate,
                CreationDateRaw = newDate.ToString("yyyy-MM-dd HH:mm:ss"),
                ModificationDate = newDate,
                ModificationDateRaw = newDate.ToString("yyyy-MM-dd HH:mm:ss"),
                CurrentState = StoredListState.Created,
                Description = listName,
                ListType = (listType.CompareTo("Vente") == 0 ? StoredListType.Sale : StoredListType.Inventory),
                EllevikId = -1
            };

            // SelectedListId is read from the entity after SaveData, so any id the save writes
            // back onto the entity is the one that gets selected.
            this.DbListManager.SaveData(newListEntity);
            this.AddListInModels(newListEntity);
            this.SelectedList = newListEntity;
            this.SelectedListId = newListEntity.Id;
        }

        /// <summary>
        /// Deletion is deferred for the list itself: it is marked Cancel and unsynchronized, so
        /// SynchronizeDeletedList can report it to the server later. Its items are deleted locally
        /// at once, and the row is removed from the view. The warning is stronger when the list
        /// holds unsynchronized data.
        /// </summary>
        private async void AskUserForDelete(int listId)
        {
            string msg = string.Empty;
            StoredListEntity listEntity = this.DbListManager.GetById(listId);
            if (listEntity != null)
            {
                if (!listEntity.IsSynchronized)
                {
                    msg = $"La liste {listEntity.Description} n'est pas synchronisée, vous allez perdre toutes vos données si vous la supprimez. Voulez-vous continuer ?";
                }
                else
                {
                    msg = $"La liste {listEntity.Description} va être supprimer, voulez-vous continuer ?";
                }
            }
            else
            {
                BaseViewModel.DisplayErrorToaster("Impossible de trouver en BD la liste à supprimer", ErrorToaster.LENGTH_SHORT);
                return;
            }
            ConfirmConfig confirmConf = new ConfirmConfig();
            confirmConf.SetMessage(msg);
            confirmConf.SetOkText("Oui");
            confirmConf.SetCancelText("Non");
            if (await UserDialogs.Instance.ConfirmAsync(confirmConf).ConfigureAwait(true))
            {
                listEntity.CurrentState = StoredListState.Cancel;
                listEntity.IsSynchronized = false;
                listEntity.ModificationDate = DateTime.Now;
                this.DbListManager.SaveData(listEntity);
                this.DbItemManager.DeleteAll(i => i.ParentId == listEntity.Id);
                this.RemoveListInModels(listEntity.Id);
            }
        }

        /// <summary>
        /// Removes the first row with the given id and does nothing when no row has it.
        /// </summary>
        private void RemoveListInModels(int listId)
        {
            if (this.StoredListModels.Any(i => i.Id == listId))
            {
                this.StoredListModels.Remove(this.StoredListModels.Where(i => i.Id == listId).FirstOrDefault());
            }
        }

        /// <summary>
        /// Header row shown at the top of the list. It is flagged IsHeader, so filters, counts,
        /// visibility and synchronization skip it.
        /// </summary>
        private StoredListModel GetCollectionHeader()
        {
            return new StoredListModel
            {
                Id = -1,
                Description = "Libellé",
                CreationDate = "Date",
                IsHeader = true,
                ListType = StoredListType.Unknown,
                IsVisible = true
            };
        }

        /// <summary>
        /// Empties the current collection before replacing it, so a view still bound to the old
        /// instance shows no stale rows. The new collection holds only the header, the position
        /// AddListInModels relies on when it inserts at index 1.
        /// </summary>
        public void InitListCollection()
        {
            if (this.StoredListModels != null)
            {
                this.StoredListModels.Clear();
            }
            ObservableCollection<StoredListModel> initializedCollection = new ObservableCollection<StoredListModel>
            {
                this.GetCollectionHeader()
            };

            this.StoredListModels = initializedCollection;
        }

        /// <summary>
        /// The rent checkbox matches the Inventory type and the sale checkbox matches Sale; Unknown
        /// never matches. With only rent ticked, a Sale list gives false and an Inventory list
        /// gives true.
        /// </summary>
        private bool IsTypeMatchingCheckboxType(StoredListType listType)
        {
            bool isMatching = false;
            if (this.IsRentChecked && listType == StoredListType.Inventory)
            {
                isMatching = true;
            }
            else if (this.IsSaleChecked && listType == StoredListType.Sale)
            {
                isMatching = true;
            }
            return isMatching;
        }

        /// <summary>
        /// With a non-empty prefix, each list in scope is added when its description starts with it
        /// (case-sensitive) and removed otherwise; with an empty prefix every list in scope is
        /// shown. Visibility by type and ordering are applied after either path, so the count
        /// reports only visible, non-header rows after both filters.
        /// </summary>
        private void FilterListCollection(bool verbose)
        {
            if (!string.IsNullOrEmpty(this.ListNameFilter))
            {
                // Candidates are lists whose state is below Used, in this shop or with no shop,
                // and on this server, taken oldest first.
                foreach (StoredListEntity listEntity in this.DbListManager.GetAll(l => l.CurrentState < StoredListState.Used && (l.CodeMag == this.CodeMag || l.CodeMag == null) && l.ServerId == this.ServerId).OrderBy(l => l.CreationDate))
                {
                    if (listEntity.Description.StartsWith(this.ListNameFilter))
                    {
                        this.AddListInModels(listEntity);
                    }
                    else
                    {
                        this.RemoveListInModels(listEntity.Id);
                    }
                }
            }
            else
            {
                this.DisplayListCollection();
            }
            this.FilterDisplayedCollectionByType();
            if (verbose)
            {
                // Counts only non-header rows: 0 gives a warning, 1 gives the singular message and
                // 3 gives "3 listes correspondantes aux filtres".
                int count = this.StoredListModels.Count(l => !l.IsHeader);
                if (count == 0)
                {
                    BaseViewModel.DisplayWarningToaster("Aucune liste correspondante aux filtres", ErrorToaster.LENGTH_SHORT);
                }
                else if (count == 1)
                {
                    BaseViewModel.DisplayInfoToaster("Une liste correspondante aux filtres", ErrorToaster.LENGTH_SHORT);
                }
                else
                {
                    BaseViewModel.DisplayInfoToaster(string.Format("{0} listes correspondantes aux filtres", count), ErrorToaster.LENGTH_SHORT);
                }
            }
        }

        /// <summary>
        /// Rows are hidden, not removed, so unticking a box and ticking it again restores them
        /// without a database read. Ordering replaces the collection instance, which raises the
        /// property change for the view.
        /// </summary>
        private void FilterDisplayedCollectionByType()
        {
            if (this.StoredListModels != null
                && this.StoredListModels.Count > 0)
            {
                foreach (StoredListModel model in this.StoredListModels)
                {
                    if (!model.IsHeader)
                    {
                        model.IsVisible = this.IsTypeMatchingCheckboxType(model.ListType);
                    }
                }
                this.OrderList();
            }
        }

        /// <summary>
        /// The first sort orders by creation date text, newest first. The second sort by
        /// EvaluatePrioriyInList is stable, so rows with equal priority keep that newest-first
        /// order and lower priority values come first.
        /// </summary>
        private void OrderList()
        {
            var orderedList = this.StoredListModels.OrderByDescending(l => l.CreationDate).OrderBy(lst => lst.EvaluatePrioriyInList());
            this.StoredListModels = new ObservableCollection<StoredListModel>(orderedList);
        }

        /// <summary>
        /// Adds every list in scope that is not already present, oldest first. Each one is inserted
        /// just under the header, so the newest ends up directly below it: for lists created A, B,
        /// C in that order, the rows read header, C, B, A.
        /// </summary>
        public void DisplayListCollection()
        {
            foreach (StoredListEntity listEntity in this.DbListManager.GetAll(l => l.CurrentState < StoredListState.Used && (l.CodeMag == this.CodeMag || l.CodeMag == null) && l.ServerId == this.ServerId).OrderBy(l => l.CreationDate))
            {
                this.AddListInModels(listEntity);
            }
        }

        /// <summary>
        /// The id check prevents duplicates when a list is already in the collection, as happens
        /// when FilterListCollection adds to rows that are already shown.
        /// </summary>
        private void AddListInModels(StoredListEntity newListEntity)
        {
            if(!this.StoredListModels.Any(i => i.Id == newListEntity.Id))
            {
                StoredListModel newModel = new StoredListModel(newListEntity);
                if(newModel != null)
                {
                    this.StoredListModels.Insert(1, newModel);
                }
                else
                {
                    BaseViewModel.DisplayErrorToaster("Une erreur s'est produite lors de la conversion de la liste séléctionné de entity vers model", ErrorToaster.LENGTH_SHORT);
                }
            }
        }

        /// <summary>
        /// Sends one list and all its items to the server, and only when the list exists and is not
        /// yet synchronized; otherwise a toast explains why nothing was sent. The loading dialog
        /// wraps the network call and is hidden on both the success and the error path.
        /// </summary>
        private void SynchronizeSelectedList()
        {
            StoredListEntity listEntity = this.DbListManager.GetById(this.SelectedListId);
            if (listEntity != null && !listEntity.IsSynchronized)
            {
                UserDialogs.Instance.ShowLoading("Synchronisation en cours...", null);
                List<StoredListEntity> listCollection = new List<StoredListEntity> { listEntity };
                List<StoredListItemEntity> itemCollection = new List<StoredListItemEntity>();
                itemCollection.AddRange(this.DbItemManager.GetAll(i => i.ParentId == listEntity.Id));

                StoredListMessageFactory synchroInv = new StoredListMessageFactory();
                ListCollectionGetMessage feedBack = synchroInv.SynchronizeFullList(listCollection, itemCollection);
                if (synchroInv.SendProcessOk)
                {
                    // The server's returned lists and items replace the local copies, rather than
                    // the ones that were sent.
                    this.UpdateListAfterSynchro(feedBack.ListCollection, feedBack.ItemCollection);
                    BaseViewModel.DisplayInfoToaster($"Liste {listEntity.Description} synchronisée avec ellevik", ErrorToaster.LENGTH_SHORT);
                }
                else
                {
                    BaseViewModel.DisplayErrorToaster(synchroInv.ErrorMessage, ErrorToaster.LENGTH_SHORT);
                }
                UserDialogs.Instance.HideLoading();
            }
            else if (listEntity != null)
            {
                BaseViewModel.DisplayInfoToaster($"La liste {listEntity.Description} est déjà synchronisée avec ellevik", ErrorToaster.LENGTH_SHORT);
            }
            else
            {
                BaseViewModel.DisplayErrorToaster("Impossible de trouver en BD la liste à synchroniser", ErrorToaster.LENGTH_SHORT);
            }
        }

        /// <summary>
        /// Runs on a worker thread. Without a connection it stops at once and hides the loader
        /// itself. Deleted lists are sent only when the displayed lists were sent successfully;
        /// with iSync 2 and iDel 0 the user sees "Synchronisation effectuée", and with both 0 a
        /// warning that nothing needed sending.
        /// </summary>
        private void SynchronizeAllList()
        {
            UserDialogs.Instance.ShowLoading("Synchronisation en cours...", null);
            if (!this.connHelper.IsConnected())
            {
                BaseViewModel.DisplayWarningToaster("Synchronisation impossible : l'appareil n'est pas connecté à un serveur ellevik", ErrorToaster.LENGTH_SHORT);
                UserDialogs.Instance.HideLoading();
                return;
            }
            string msg = string.Empty;
            if (this.SynchronizeDisplayedList(out int iSync, out msg))
            {
                if (!this.SynchronizeDeletedList(out int iDel, out msg))
                {
                    BaseViewModel.DisplayErrorToaster(msg, ErrorToaster.LENGTH_SHORT);
                }
                else if (iSync + iDel > 0)
                {
                    BaseViewModel.DisplayInfoToaster("Synchronisation effectuée", ErrorToaster.LENGTH_SHORT);
                }
                else
                {
                    BaseViewModel.DisplayWarningToaster("Aucune liste à synchroniser", ErrorToaster.LENGTH_SHORT);
                }
            }
            else
            {
                BaseViewModel.DisplayErrorToaster(msg, ErrorToaster.LENGTH_SHORT);
            }
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Collects only rows that are visible under the current filters and whose entity is still
        /// unsynchronized, together with all their items, and sends them in one call. The rows are
        /// copied first, because the update afterwards replaces the collection. The count comes
        /// from the server's reply, and an empty batch counts as success with 0.
        /// </summary>
        private bool SynchronizeDisplayedList(out int synchronizedCount, out string errorMsg)
        {
            synchronizedCount = 0;
            errorMsg = string.Empty;
            bool success = false;
            List<StoredListEntity> listCollection = new List<StoredListEntity>();
            List<StoredListItemEntity> itemCollection = new List<StoredListItemEntity>();
            foreach (StoredListModel model in this.StoredListModels.Where(l => !l.IsHeader && l.IsVisible).ToList())
            {
                StoredListEntity listEntity = this.DbListManager.GetById(model.Id);
                if (listEntity != null && !listEntity.IsSynchronized)
                {
                    listCollection.Add(listEntity);
                    itemCollection.AddRange(this.DbItemManager.GetAll(i => i.ParentId == model.Id));
                }
            }
            if (listCollection.Count > 0)
            {
                StoredListMessageFactory synchroInv = new StoredListMessageFactory();
                ListCollectionGetMessage feedBack = synchroInv.SynchronizeFullList(listCollection, itemCollection);
                if (synchroInv.SendProcessOk)
                {
                    this.UpdateListAfterSynchro(feedBack.ListCollection, feedBack.ItemCollection);
                    success = true;
                    synchronizedCount = feedBack.ListCollection.Count;
                }
                else
                {
                    success = false;
                    errorMsg = synchroInv.ErrorMessage;
                }
            }
            else
            {
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Sends only the list entities marked Cancel in the current scope, without items, since
        /// those were already deleted locally. Local rows are deleted only after the server accepts
        /// them, so a failed send keeps them for the next attempt.
        /// </summary>
        private bool SynchronizeDeletedList(out int synchronizedCount, out string errorMsg)
        {
            synchronizedCount = 0;
            errorMsg = string.Empty;
            bool success = false;
            List<StoredListEntity> listCollection = this.DbListManager.GetAll(l => l.CurrentState == StoredListState.Cancel && (l.CodeMag == this.CodeMag || l.CodeMag == null) && l.ServerId == this.ServerId);
            if (listCollection.Count > 0)
            {
                StoredListMessageFactory synchroInv = new StoredListMessageFactory();
                ListCollectionGetMessage feedBack = synchroInv.SynchronizeList(listCollection);
                if (synchroInv.SendProcessOk)
                {
                    success = true;
                    synchronizedCount = feedBack.ListCollection.Count;
                    this.DbListManager.DeleteAll(l => l.CurrentState == StoredListState.Cancel && (l.CodeMag == this.CodeMag || l.CodeMag == null) && l.ServerId == this.ServerId);
                }
                else
                {
                    success = false;
                    errorMsg = synchroInv.ErrorMessage;
                }
            }
            else
            {
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Marks each returned list as synchronized and restamps it with the current shop code and
        /// server id, so it stays within the display scope. The rebuild runs on the main thread
        /// because callers run on worker threads, and it is silent, so no filter-count toast
        /// appears after synchronizing.
        /// </summary>
        private void UpdateListAfterSynchro(List<StoredListEntity> listCollection, List<StoredListItemEntity> itemCollection)
        {
            foreach (StoredListEntity listEntity in listCollection)
            {
                listEntity.IsSynchronized = true;
                listEntity.CodeMag = this.CodeMag;
                listEntity.ServerId = this.ServerId;
                this.DbListManager.SaveData(listEntity);
            }
            foreach (StoredListItemEntity itemEntity in itemCollection)
            {
                this.DbItemManager.SaveData(itemEntity);
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                this.InitListCollection();
                this.FilterListCollection(false);
            });
        }

        /// <summary>
        /// Blocks its worker thread until the user picks an action. Delete and Synchro map to their
        /// choices, any other non-empty answer maps to Return, and a null or empty answer stays
        /// Unknown, which the caller ignores.
        /// </summary>
        private UserChoises ShowListPopUpMenu()
        {
            UserChoises userAnswer = UserChoises.Unknown;
            string action = null;

            string DELETE_ACTION = "Supprimer cette liste";
            string SYNCH_ACTION = "Synchroniser cette liste";

            List<string> actions = new List<string>
            {
                SYNCH_ACTION,
                DELETE_ACTION
            };
            action = UserDialogs.Instance.ActionSheetAsync("Choisissez une action", "Retour", null, CancellationToken.None, actions.ToArray()).Result;

            if (!string.IsNullOrEmpty(action))
            {
                if (action == DELETE_ACTION)
                {
                    userAnswer = UserChoises.Delete;
                }
                else if (action == SYNCH_ACTION)
                {
                    userAnswer = UserChoises.Synchro;
                }
                else
                {
                    userAnswer = UserChoises.Return;
                }
            }

            return userAnswer;
        }

        #endregion
    }

    #endregion
}
