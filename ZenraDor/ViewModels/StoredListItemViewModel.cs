/*
 * Drives the screen for one stored list, whose rows are codes with counts. Rows are read from
 * SQLite through two database managers into an observable collection that starts with a fixed
 * header row. The view model keeps that collection, the stored rows and a running total in step as
 * codes arrive. Scanner, camera and manual input all go through AddItemCmd, which checks the
 * distinct-code limit before AddItemProcess writes the row and moves its model to the top.
 * InitializeData must run first, because ResetData and every command read ParentList and the
 * managers.
 */
using Acr.UserDialogs;
using ZenraDor.Controllers;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.StoredList;
using ZenraDor.Platform.Common;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.Platform.Common.Database;
using ZenraDor.Platform.Common.MessageFactory;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZenraDor.ViewModels
{
  public class StoredListItemViewModel : OffLineMenuViewModel
  {
    /// <summary>
    /// Upper bound on other distinct codes with a positive total in one list; the code being added
    /// is left out of that count, so a code already present can still be rescanned at the limit.
    /// </summary>
    public const int MaxItmsInList = 400;
    private ObservableCollection<StoredListItemModel> itemModels;
    private StoredListEntity parentList;
    private string scanModeBtnIcon;
    /// <summary>
    /// ResetData and OnScanModeChanged always set this to the opposite of isScanInputActivated.
    /// </summary>
    private bool isManualInputActivated;
    private bool isScanInputActivated;
    private string txtTotalItmAdded;
    private int nbrTotalItmAdded;
    private string inputItemCode;

    public StoredListItemViewModel(INavigationMediator navigationItem) : base(navigationItem) { }

    public StoredListItemViewModel(INavigationMediator navigationItem, IConnectionService connService) : base(navigationItem, connService) { }

    public IDbManager<StoredListEntity> DbListManager { get; set; }

    public StoredListItemDbManager DbItemManager { get; set; }

    [DataMember]
    public ObservableCollection<StoredListItemModel> ItemModels
    {
      get { return this.itemModels; }
      set
      {
        if (this.itemModels != value)
        {
          this.itemModels = value;
          this.OnPropertyChanged("ItemModels");
        }
      }
    }

    [DataMember]
    public StoredListEntity ParentList
    {
      get { return this.parentList; }
      set
      {
        if (this.parentList != value)
        {
          this.parentList = value;
          this.OnPropertyChanged("ParentList");
        }
      }
    }

    [DataMember]
    public string ScanModeBtnIcon
    {
      get { return this.scanModeBtnIcon; }
      set
      {
        if (this.scanModeBtnIcon != value)
        {
          this.scanModeBtnIcon = value;
          this.OnPropertyChanged("ScanModeBtnIcon");
        }
      }
    }

    [DataMember]
    public bool IsManualInputActivated
    {
      get { return this.isManualInputActivated; }
      set
      {
        if (this.isManualInputActivated != value)
        {
          this.isManualInputActivated = value;
          this.OnPropertyChanged("IsManualInputActivated");
        }
      }
    }

    [DataMember]
    public bool IsScanInputActivated
    {
      get { return this.isScanInputActivated; }
      set
      {
        if (this.isScanInputActivated != value)
        {
          this.isScanInputActivated = value;
          this.OnPropertyChanged("IsScanInputActivated");
        }
      }
    }

    [DataMember]
    public string TxtTotalItmAdded
    {
      get { return this.txtTotalItmAdded; }
      set
      {
        if (this.txtTotalItmAdded != value)
        {
          this.txtTotalItmAdded = value;
          this.OnPropertyChanged("TxtTotalItmAdded");
        }
      }
    }

    [DataMember]
    public int NbrTotalItmAdded
    {
      get { return this.nbrTotalItmAdded; }
      set
      {
        if (this.nbrTotalItmAdded != value)
        {
          this.nbrTotalItmAdded = value;
          this.OnPropertyChanged("NbrTotalItmAdded");
        }
      }
    }

    [DataMember]
    public string InputItemCode
    {
      get { return this.inputItemCode; }
      set
      {
        if (this.inputItemCode != value)
        {
          this.inputItemCode = value;
          this.OnPropertyChanged("InputItemCode");
        }
      }
    }

    public Entry ManualInputEntry { get; internal set; }

    /// <summary>
    /// Starts in scan input mode, chooses the total label from the list type, then rebuilds the
    /// rows. Because the method is async void, the caller does not wait, and NbrTotalItmAdded is
    /// filled in only once the sum query finishes.
    /// </summary>
    public override async void ResetData()
    {
      base.ResetData();
      this.ScanModeBtnIcon = "Keyboard.png";
      this.IsManualInputActivated = false;
      this.IsScanInputActivated = true;
      this.Title = ParentList.Description;

      if (ParentList.ListType == StoredListType.Sale)
      {
        this.TxtTotalItmAdded = "Quantité total de produits ajoutés :";
      }
      else
      {
        this.TxtTotalItmAdded = "Quantité total d'articles ajoutés :";
      }

      InitItemCollection();

      // Si plus de 1 items affichés alors on calcul le total sinon ce n'est pas la peine
      if (this.ItemModels.Count > 1)
      {
        // The header row is always in the collection, so a count above 1 means at least one stored
        // row; GetTotalItmsAdded returns -1 on failure, and that -1 becomes the displayed total.
        this.NbrTotalItmAdded = await this.GetTotalItmsAdded(this.ParentList.Id);
      }
      else
      {
        this.NbrTotalItmAdded = 0;
      }
    }

    /// <summary>
    /// Managers are created only when none were assigned beforehand, so injected ones are kept.
    /// ParentList is set before ResetData because ResetData reads its description, type and id.
    /// </summary>
    public void InitializeData(SQLiteConnection dbConnector, StoredListEntity parentList)
    {
      if (this.DbListManager == null)
      {
        this.DbListManager = new StoredListDbManager(dbConnector);
      }

      if (this.DbItemManager == null)
      {
        this.DbItemManager = new StoredListItemDbManager(dbConnector);
      }

      this.ParentList = parentList;
      this.ResetData();
    }

    /// <summary>
    /// Fixed first row with Id -1 and column captions; every item row is inserted at index 1 so it
    /// stays beneath this one.
    /// </summary>
    private StoredListItemModel GetCollectionHeader()
    {
      return new StoredListItemModel()
      {
        Id = -1,
        Ean13 = "Code barre",
        ScanDate = "Date",
        TotalNumber = "Total",
        IsHeader = true,
        CurrentState = StoredListItemState.Unknown
      };
    }

    /// <summary>
    /// Assigns a new collection rather than only refilling the old one, so the ItemModels change
    /// notification fires for the new instance.
    /// </summary>
    private void InitItemCollection()
    {
      if (this.ItemModels != null)
      {
        this.ItemModels.Clear();
      }

      this.ItemModels = new ObservableCollection<StoredListItemModel>();
      this.ItemModels.Add(this.GetCollectionHeader());
      this.LoadItemModels();
    }

    /// <summary>
    /// Only rows with a positive total are shown, so rows zeroed by a delete stay in the store but
    /// do not appear here. Inserting each at index 1 reverses the query order: for rows A, B, C,
    /// row C ends up directly under the header.
    /// </summary>
    private void LoadItemModels()
    {
      foreach (StoredListItemEntity itemEntity in this.DbItemManager.GetAll(i => i.ParentId == this.ParentList.Id && i.TotalNumber > 0))
      {
        StoredListItemModel itemModel = new StoredListItemModel(itemEntity);
        // On met l'item au début de la collection, juste en dessous du header
        this.ItemModels.Insert(1, itemModel);
      }
    }

    #region IMenu Members

    public ICommand AddItemCmd { get; set; }

    public ICommand ChangeScanModeCmd { get; set; }

    public ICommand SynchronizeCmd { get; set; }

    public ICommand MinusItemCmd { get; set; }

    public ICommand PlusItemCmd { get; set; }

    public ICommand DeleteItemCmd { get; set; }

    public ICommand StartCameraCmd { get; set; }

    protected override void BindCommands()
    {
      base.BindCommands();

      // Can execute only while scan input is active, so tapping the title can switch into manual
      // mode but not back out of it.
      this.TitleTapedCommand = new Command(
        () =>
        {
          this.OnScanModeChanged();
        },
        () => this.IsScanInputActivated);

      this.ChangeScanModeCmd = new Command(
        () =>
        {
          this.OnScanModeChanged();
        });

      // Every input path ends here. Manual mode is left first, so the screen is back in scan mode
      // after each entry.
      this.AddItemCmd = new Command<string>(
        async (sCode) =>
        {
          if (this.IsManualInputActivated)
          {
            this.OnScanModeChanged();
          }

          sCode = sCode.Trim();

          // A result of -1 means the query failed and an error toast was already shown, so nothing
          // is added. Example: with 400 other codes stored, a new code is refused, while
          // rescanning one of those 400 counts 399 others and goes through.
          int iTotalBdd = await this.GetNbrItmsInBdd(ParentList.Id, sCode);

          if (iTotalBdd >= 0)
          {
            if (iTotalBdd < MaxItmsInList)
            {
              this.AddItemProcess(sCode);
            }
            else
            {
              await UserDialogs.Instance.AlertAsync(string.Format("Attention, vous ne pouvez pas ajouter plus de {0}" +
                                                                  " références différentes", MaxItmsInList));
            }
          }
        },
        (sCode) => !string.IsNullOrWhiteSpace(sCode));

      // The sync runs on a worker task; UpdateItemsAfterSynchro hands the collection rebuild back
      // to the main thread.
      this.SynchronizeCmd = new Command(async () =>
      {
        await Task.Factory.StartNew(this.SynchronizeItems);
      });

      this.StartCameraCmd = new Command(() =>
      {
        this.ActiveCamera();
      });

      this.MinusItemCmd = new Command<int>(
        (iId) =>
        {
          this.DecreaseItemNumber(iId);
        });

      this.PlusItemCmd = new Command<int>(
        (iId) =>
        {
          this.IncreaseItemNumber(iId);
        });

      this.DeleteItemCmd = new Command<int>(
        (iId) =>
        {
          this.AskUserForDelete(iId);
        });
    }

    /// <summary>
    /// Scanner reads use the same command as manual input, so CanExecute drops empty or
    /// whitespace-only reads before anything runs.
    /// </summary>
    protected override void OnReadScan(string readString)
    {
      if (this.AddItemCmd.CanExecute(readString))
      {
        this.AddItemCmd.Execute(readString);
      }
    }

    #endregion IMenu Members

    #region Process

    /// <summary>
    /// Toggles between the two input modes, keeping both flags opposite and swapping the button
    /// icon. InputItemCode is cleared on entering manual mode, so the field starts empty.
    /// </summary>
    private void OnScanModeChanged()
    {
      this.IsManualInputActivated = !this.IsManualInputActivated;

      if (this.IsManualInputActivated)
      {
        this.InputItemCode = string.Empty;
        this.IsScanInputActivated = false;
        this.ScanModeBtnIcon = "Barcode.png";
      }
      else
      {
        this.IsScanInputActivated = true;
        this.ScanModeBtnIcon = "Keyboard.png";
      }
    }

    private void ActiveCamera()
    {
      this.Navigator.NotifyNavigation(NavigationCommand.PopupCameraPage, this);
    }

    /// <summary>
    /// Camera reads follow the same path as scanner reads.
    /// </summary>
    public override void OnReadCamera(string readString)
    {
      if (this.AddItemCmd.CanExecute(readString))
      {
        this.AddItemCmd.Execute(readString);
      }
    }

    /// <summary>
    /// Reuses the stored row for this code in the current list, or builds a new one with total 0
    /// stamped with the current time.
    /// </summary>
    private void AddItemProcess(string sCode)
    {
      // Récupération de l'item s'il a déjà été scanné
      StoredListItemEntity itemEntity = this.DbItemManager.GetAll(i => i.ParentId == this.ParentList.Id && i.Ean13 == sCode).FirstOrDefault();

      if (itemEntity == null)
      {
        DateTime dtScanDate = DateTime.Now;
        itemEntity = new StoredListItemEntity()
        {
          CurrentState = StoredListItemState.Unknown,
          RawCurrentState = -1,
          Ean13 = sCode,
          Id = -1,
          ParentEllevikId = ParentList.EllevikId,
          ParentId = ParentList.Id,
          ScanDate = dtScanDate,
          ScanDateRaw = dtScanDate.ToString("yyyy-MM-dd HH:mm:ss"),
          TotalNumber = 0
        };
      }

      // Si c'est une liste d'inventaire et que le total actuel est inférieur à 1 ou si c'est une liste de vente
      if (this.ParentList.ListType == StoredListType.Inventory && itemEntity.TotalNumber < 1 ||
          this.ParentList.ListType == StoredListType.Sale)
      {
        itemEntity.TotalNumber++;
        this.NbrTotalItmAdded++;
        this.DbItemManager.SaveData(itemEntity);
        this.SetParentListModified();
        DisplayInfoToaster("Article " + sCode + " ajouté");
      }
      else
      {
        DisplayWarningToaster("Impossible, pour un article de loc, d'avoir un total supérieur à 1");
      }

      // Runs in both branches, so even a refused scan moves that code's row to the top.
      AddItemInList(itemEntity);
    }

    /// <summary>
    /// Matches models by code, not by Id. An existing model gets the new total, then is removed and
    /// reinserted at index 1, so the most recently touched code sits under the header.
    /// </summary>
    private void AddItemInList(StoredListItemEntity newItemEntity)
    {
      StoredListItemModel oldModel = (from i in this.ItemModels where String.Compare(i.Ean13, newItemEntity.Ean13) == 0 select i).FirstOrDefault();

      // Si c'est un update de total, on supprime l'ancien model et on recrée le nouveau
      if (oldModel != null)
      {
        oldModel.TotalNumber = newItemEntity.TotalNumber.ToString();
        this.ItemModels.Remove(oldModel);
      }
      else
      {
        oldModel = new StoredListItemModel(newItemEntity);
      }

      // On associe le nouveau model à sa place dans la liste visuelle
      this.ItemModels.Insert(1, oldModel);
    }

    /// <summary>
    /// Finds the model by Id; any exception while removing is shown as a toast instead of
    /// propagating.
    /// </summary>
    private void RemoveItemInList(int itemId)
    {
      if (this.ItemModels.Any(i => i.Id == itemId))
      {
        try
        {
          this.ItemModels.Remove(this.ItemModels.Where(l => l.Id == itemId).FirstOrDefault());
        }
        catch (Exception ex)
        {
          DisplayErrorToaster(ex.Message);
        }
      }
    }

    /// <summary>
    /// On confirmation the row stays in the store: its total is set to 0, and the running total
    /// drops by the old total (a row at 3 lowers a total of 10 to 7). LoadItemModels and the limit
    /// count skip zeroed rows, but SynchronizeItems still sends them.
    /// </summary>
    private async void AskUserForDelete(int itemId)
    {
      StoredListItemEntity itemEntity = this.DbItemManager.GetById(itemId);

      ConfirmConfig confirmConfig = new ConfirmConfig()
      {
        Message = "L'élèment " + itemEntity.Ean13 + " va être supprimer de la liste, voulez-vous continuer ?",
        OkText = "Oui",
        CancelText = "Non"
      };

      bool bUserAnswer = await UserDialogs.Instance.ConfirmAsync(confirmConfig);

      if (bUserAnswer)
      {
        this.NbrTotalItmAdded -= itemEntity.TotalNumber;
        itemEntity.TotalNumber = 0;
        this.DbItemManager.SaveData(itemEntity);
        this.SetParentListModified();
        this.RemoveItemInList(itemEntity.Id);
      }
    }

    /// <summary>
    /// Keeps a floor of 1, so bringing a row to zero needs the delete command. The model is found
    /// by Id and shown with the new total.
    /// </summary>
    private void DecreaseItemNumber(int itemId)
    {
      StoredListItemEntity itemEntity = this.DbItemManager.GetById(itemId);

      if (itemEntity.TotalNumber > 1)
      {
        itemEntity.TotalNumber--;
        this.DbItemManager.SaveData(itemEntity);
        this.SetParentListModified();
        var model = this.ItemModels.Where(i => i.Id == itemId).FirstOrDefault();
        model.TotalNumber = itemEntity.TotalNumber.ToString();
        this.NbrTotalItmAdded--;
      }
      else
      {
        DisplayWarningToaster("Action impossible : le nombre total ne peut être inférieur à 1");
      }
    }

    /// <summary>
    /// Applies the same cap as AddItemProcess, so an inventory row already at 1 cannot rise. Unlike
    /// a decrease, this refreshes the scan date and finds the model by code rather than Id.
    /// </summary>
    private void IncreaseItemNumber(int itemId)
    {
      StoredListItemEntity itemEntity = this.DbItemManager.GetById(itemId);

      // Si c'est une liste d'inventaire et que le total est < 1 ou qu'il s'agit d'une vente, alors on peut incrémenter
      if (this.ParentList.ListType == StoredListType.Inventory && itemEntity.TotalNumber < 1
          || this.ParentList.ListType == StoredListType.Sale)
      {
        itemEntity.TotalNumber++;
        DateTime dtScanDate = DateTime.Now;
        itemEntity.ScanDate = dtScanDate;
        itemEntity.ScanDateRaw = dtScanDate.ToString("yyyy-MM-dd HH:mm:ss");
        this.DbItemManager.SaveData(itemEntity);
        this.SetParentListModified();
        this.NbrTotalItmAdded++;
        var model = this.ItemModels.Where(i => String.Compare(i.Ean13, itemEntity.Ean13) == 0).FirstOrDefault();
        model.TotalNumber = itemEntity.TotalNumber.ToString();
      }
      else
      {
        DisplayWarningToaster("Impossible, pour un article de loc, d'avoir un total supérieur à 1");
      }
    }

    /// <summary>
    /// Called after every row write, so the parent records a fresh modification time and is flagged
    /// as not synchronized; the parent row is saved on each call.
    /// </summary>
    private void SetParentListModified()
    {
      this.ParentList.ModificationDate = DateTime.Now;
      this.ParentList.IsSynchronized = false;
      this.DbListManager.SaveData(this.ParentList);
    }

    /// <summary>
    /// The loading indicator stays up for the whole call and is hidden after whichever branch runs.
    /// Every row of the list is sent, zeroed ones included; with no rows at all, nothing is sent.
    /// On success the returned list and items replace the local ones; on failure the factory's
    /// error message is shown and local data is left as it was.
    /// </summary>
    private void SynchronizeItems()
    {
      UserDialogs.Instance.ShowLoading("Synchronisation en cours...");
      List<StoredListEntity> listCollection = new List<StoredListEntity> { this.ParentList };
      List<StoredListItemEntity> itemCollection = new List<StoredListItemEntity>();

      itemCollection.AddRange(this.DbItemManager.GetAll(i => i.ParentId == this.ParentList.Id));

      if (itemCollection.Count > 0)
      {
        StoredListMessageFactory listMsgFactory = new StoredListMessageFactory();
        ListCollectionGetMessage colGetMsg = listMsgFactory.SynchronizeFullList(listCollection, itemCollection);

        if (listMsgFactory.SendProcessOk)
        {
          this.UpdateItemsAfterSynchro(colGetMsg.ListCollection.First(), colGetMsg.ItemCollection);
          DisplayInfoToaster("Synchronisation avec ellevik effectuée");
        }
        else
        {
          DisplayErrorToaster(listMsgFactory.ErrorMessage);
        }
      }
      else
      {
        DisplayWarningToaster("Aucun élèment à synchroniser");
      }

      UserDialogs.Instance.HideLoading();
    }

    /// <summary>
    /// CodeMag and ServerId are copied from the local parent onto the returned one before it
    /// replaces ParentList, so those two local values survive the swap. Each returned item is then
    /// saved in turn.
    /// </summary>
    private void UpdateItemsAfterSynchro(StoredListEntity parentListEntity, List<StoredListItemEntity> itemCollection)
    {
      parentListEntity.CodeMag = this.ParentList.CodeMag;
      parentListEntity.ServerId = this.ParentList.ServerId;
      this.ParentList = parentListEntity;
      this.ParentList.IsSynchronized = true;
      this.DbListManager.SaveData(this.ParentList);

      foreach (StoredListItemEntity itemEntity in itemCollection)
      {
        this.DbItemManager.SaveData(itemEntity);
      }

      // Recreation de la collection visuelle
      Device.BeginInvokeOnMainThread(() =>
      {
        // This method runs on the task started by SynchronizeCmd, so the rebuild of ItemModels is
        // posted to the main thread that drives the view.
        this.InitItemCollection();
      });
    }

    /// <summary>
    /// Méthode de récupération du total d'itms dans la bdd en fonction de l'id de l'inventaire en cours
    /// </summary>
    /// <returns>Total d'itms</returns>
    private async Task<int> GetTotalItmsAdded(int idList)
    {
      // The sum query runs on a worker thread. When the manager is missing or the query throws, a
      // toast is shown and -1 is returned; an overflow gets its own message.
      int iSumOfAddedItm = 0;

      if (this.DbItemManager != null)
      {
        try
        {
          iSumOfAddedItm = await Task.Run(() => this.DbItemManager.GetSumOfAddedItem(idList));
        }
        catch (OverflowException)
        {
          DisplayErrorToaster("Le total d'éléments ajoutés est trop grand pour être affiché");
          iSumOfAddedItm = -1;
        }
        catch (Exception)
        {
          DisplayErrorToaster("Une erreur s'est produite lors de la récupération du total d'éléments ajoutés");
          iSumOfAddedItm = -1;
        }
      }
      else
      {
        DisplayErrorToaster("Gestionnaire de base de données pour inventaire itms non instancié");
        iSumOfAddedItm = -1;
      }

      return iSumOfAddedItm;
    }

    /// <summary>
    /// Méthode de récupération du nbr d'itms dans la bdd en fonction de l'id de l'inventaire en cours
    /// </summary>
    /// <returns>Nbr d'itms</returns>
    private async Task<int> GetNbrItmsInBdd(int idList, string sEan13)
    {
      // Uses the same error handling and -1 result as GetTotalItmsAdded.
      int iNbrItm = 0;

      if (this.DbItemManager != null)
      {
        try
        {
          // Zeroed rows and the code being added are excluded, so this counts only the other codes
          // still live in the list.
          iNbrItm = await Task.Run(() => this.DbItemManager.Count(i => i.ParentId == idList && i.TotalNumber > 0 && i.Ean13 != sEan13));
        }
        catch (OverflowException)
        {
          DisplayErrorToaster("Le nbr d'éléments ajoutés est trop grand pour être affiché");
          iNbrItm = -1;
        }
        catch (Exception)
        {
          DisplayErrorToaster("Une erreur s'est produite lors de la récupération du nbr d'éléments ajoutés");
          iNbrItm = -1;
        }
      }
      else
      {
        DisplayErrorToaster("Gestionnaire de base de données pour inventaire itms non instancié");
        iNbrItm = -1;
      }

      return iNbrItm;
    }

    #endregion Process
  }
}
