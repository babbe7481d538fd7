/*
 * Drives a two-scan exchange screen: the first barcode registers a returned item, the second
 * registers the item given out in its place, and both are sent through ExchangeMessageFactory.
 * InputComittedCmd is the single entry point for hardware scans, camera reads and manual entry,
 * and it uses bIsFirstItemScanned to decide which step a code belongs to. When the returned item
 * matches several rent sheets, the candidates are handed to a list selector through the
 * IListEntitySelectorClient members. SetSelectedEntity then checks that the chosen sheet is not
 * opened elsewhere before the exchange can continue. CurrentExchangeEntity accumulates the income
 * item, sheet and outcome item across these calls until ResetData clears it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using ZenraDor.Controllers;
using ZenraDor.Entities;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.Exchange;
using ZenraDor.Entities.RentSheet.Message;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.Platform.Common.MessageFactory;
using ZenraDor.ViewModels.ListEntitySelectorInterfaces;
using Xamarin.Forms;

namespace ZenraDor.ViewModels
{
    /// <summary>
    /// Acts as its own selector client, so the selector page reads candidates from
    /// GetCollectionEntity and reports the user's choice back through SetSelectedEntity.
    /// </summary>
    public class ExchangeViewModel : ConnectedMenuViewModel, IListEntitySelectorClient
    {
        #region Fields
        /// <summary>
        /// Candidate sheets for the selector page; null until the first multi-sheet return.
        /// </summary>
        List<BaseEntity> collectionEntityToChooseFrom;
        /// <summary>
        /// True once the returned item and its sheet are both known; the next committed code is
        /// then treated as the item taken out instead of another return.
        /// </summary>
        bool bIsFirstItemScanned;
        /// <summary>
        /// Set after a completed exchange so the next first scan calls ResetData before starting
        /// over, leaving the finished exchange visible until then.
        /// </summary>
        bool bIsRestart;
        #endregion

        #region Constructors        
        public ExchangeViewModel(INavigationMediator navigationItem) : base(navigationItem)
        {
            // The entity is created here because ResetData and the scan steps write into it
            // without null checks.
            CurrentExchangeEntity = new ExchangeEntitiy();
        }

        public ExchangeViewModel(INavigationMediator navigationItem, IConnectionService connService) : base(navigationItem, connService)
        {
            CurrentExchangeEntity = new ExchangeEntitiy();
        }
        #endregion

        #region Properties

        #region Model
        ExchangeEntitiy currentExchangeEntity;
        [DataMember]
        public ExchangeEntitiy CurrentExchangeEntity
        {
            get { return currentExchangeEntity; }
            set
            {
                if (currentExchangeEntity != value)
                {
                    currentExchangeEntity = value;
                    OnPropertyChanged("CurrentExchangeEntity");
                }
            }
        }
        #endregion

        #region View
        /// <summary>
        /// Holds the icon of the mode the button switches to: "Keyboard.png" while scanning,
        /// "Barcode.png" while in manual entry.
        /// </summary>
        string scanModeBtnIcon;
        [DataMember]
        public string ScanModeBtnIcon
        {
            get { return scanModeBtnIcon; }
            set
            {
                if (scanModeBtnIcon != value)
                {
                    scanModeBtnIcon = value;
                    OnPropertyChanged("ScanModeBtnIcon");
                }
            }
        }

        /// <summary>
        /// Prompt above the input; after each successful server step it is replaced with the
        /// product code the server returned.
        /// </summary>
        string inputLabel;
        [DataMember]
        public string InputLabel
        {
            get { return inputLabel; }
            set
            {
                if (inputLabel != value)
                {
                    inputLabel = value;
                    OnPropertyChanged("InputLabel");
                }
            }
        }
        #endregion

        #region Buiseness
        /// <summary>
        /// IsManualInputActivated and IsScanInputActivated are kept as opposites by
        /// OnScanModeChanged and ResetData.
        /// </summary>
        bool isManualInputActivated;
        string inputItemCode;

        [DataMember]
        public bool IsManualInputActivated
        {
            get { return isManualInputActivated; }
            set
            {
                if (isManualInputActivated != value)
                {
                    isManualInputActivated = value;
                    OnPropertyChanged("IsManualInputActivated");
                }
            }
        }

        bool isScanInputActivated;
        [DataMember]
        public bool IsScanInputActivated
        {
            get { return isScanInputActivated; }
            set
            {
                if (isScanInputActivated != value)
                {
                    isScanInputActivated = value;
                    OnPropertyChanged("IsScanInputActivated");
                }
            }
        }

        [DataMember]
        public string InputItemCode
        {
            get { return inputItemCode; }
            set
            {
                if (inputItemCode != value)
                {
                    inputItemCode = value;
                    OnPropertyChanged("InputItemCode");
                }
            }
        }

        public Entry ManualInputEntry { get; internal set; }
        #endregion
        #endregion

        #region Commands
        public ICommand InputComittedCmd { get; set; }
        public ICommand ManualInputComittedCmd { get; set; }        
        public ICommand ChangeScanModeCmd { get; set; }
        public ICommand StartCameraCmd { get; set; }
        #endregion

        #region OverridedMethods
        protected override void BindCommands()
        {
            base.BindCommands();

            // Opens the camera page with this view model as the target, which later receives the
            // decoded text through OnReadCamera.
            StartCameraCmd = new Command(() =>
            {
                Navigator.NotifyNavigation(NavigationCommand.PopupCameraPage, this);
            });

            // The CanExecute predicate allows this toggle only while scan input is active, so a
            // title tap can enter manual mode but not leave it.
            TitleTapedCommand = new Command(() =>
            {
                OnScanModeChanged();
            }, () =>
            {
                return IsScanInputActivated;
            });

            ChangeScanModeCmd = new Command(() =>
            {
                OnScanModeChanged();
            });

            // Forwards manual entries to InputComittedCmd; the lambda reads the property when it
            // runs, so assigning InputComittedCmd further down works.
            ManualInputComittedCmd = new Command<string>((sCode) =>
            {
                if(InputComittedCmd.CanExecute(sCode))
                {
                    InputComittedCmd.Execute(sCode);
                }
            });

            InputComittedCmd = new Command<string>(async (sCode) =>
            {
                // Any committed code returns the screen to scan mode first, including codes
                // arriving from the scanner while manual mode is open.
                if (IsManualInputActivated)
                {
                    OnScanModeChanged();
                }

                if (!string.IsNullOrEmpty(sCode))
                {
                    // Step one: the code is the item being returned, unless a previous exchange
                    // must first be cleared.
                    if (!bIsFirstItemScanned)
                    {
                        if (bIsRestart)
                        {
                            ResetData();
                        }

                        // ReturnItem gives true only when a single sheet matched; for several
                        // sheets it leaves the flag false and SetSelectedEntity sets it after the
                        // user picks one.
                        bool bReturnRes = await ReturnItem(sCode);
                        if (bReturnRes)
                        {
                            bIsFirstItemScanned = true;
                        }                        
                    }
                    else if(bIsFirstItemScanned)
                    {
                        // Scanning the returned item's own barcode as the replacement is rejected,
                        // and the state stays at step two.
                        if (CurrentExchangeEntity.IncomeItem.CodeEan13 == sCode)
                        {
                            DisplayErrorToaster("Les deux codes barres sont identique.", ErrorToaster.LENGTH_LONG);
                        }
                        else
                        {
                            bool bTakoutRes = await TakeoutItem(sCode);
                            if (bTakoutRes)
                            {
                                // A successful takeout ends the cycle: the next code starts a new
                                // return, and bIsRestart makes it clear this exchange first.
                                bIsFirstItemScanned = false;
                                bIsRestart = true;
                            }
                        }
                    }
                }
                else
                {
                    DisplayErrorToaster("Une erreur est survenue après le scan du codeEan13", ErrorToaster.LENGTH_LONG);
                }

            }, (sCode) =>
            {
                // Always executable, so OnReadScan and OnReadCamera forward every read, including
                // empty ones, which reach the error branch above.
                return true;
            });
        }

        /// <summary>
        /// Restores the screen to scan mode at step one and clears the exchange data and any
        /// pending sheet candidates.
        /// </summary>
        public override void ResetData()
        {
            base.ResetData();

            Title = "Echange rapide";
            InputLabel = "Code article";
            ScanModeBtnIcon = "Keyboard.png";
            IsManualInputActivated = false;
            IsScanInputActivated = true;
            bIsFirstItemScanned = false;
            bIsRestart = false;
            CurrentExchangeEntity.Clear();

            if (collectionEntityToChooseFrom != null && collectionEntityToChooseFrom.Count > 0)
                collectionEntityToChooseFrom.Clear();
        }

        /// <summary>
        /// Sends the returned item's code to the server, copies the item details into IncomeItem,
        /// and then either fills the sheet directly or opens the sheet selector. It returns true
        /// only when the sheet was resolved here.
        /// </summary>
        private async Task<bool> ReturnItem(String sCode)
        {
            bool bResult = false;
            ExchangeMessageFactory factory = null;

            UserDialogs.Instance.ShowLoading("Pointage échange ...");

            factory = new ExchangeMessageFactory();
            // The synchronous factory call runs on a worker thread so the loading dialog stays
            // responsive while the request is sent and received.
            ExchangeGetMessage returnedMess = await Task.Factory.StartNew(() => factory.ReturnItem(sCode));

            // Checked in order: transport success, a non-null reply, no standard warning, then no
            // error; each failure shows its own toast and leaves the result false.
            if (factory.SendProcessOk)
            {
                if (returnedMess != null)
                {
                    if (string.IsNullOrEmpty(returnedMess.WarningStdMessage))
                    {
                        if (!returnedMess.HasError)
                        {
                            InputLabel = returnedMess.Code;

                            CurrentExchangeEntity.IncomeItem.CodeEan13 = sCode;
                            CurrentExchangeEntity.IncomeItem.CodeProduct = returnedMess.Code;
                            CurrentExchangeEntity.IncomeItem.Category = returnedMess.Category;
                            CurrentExchangeEntity.IncomeItem.Label = returnedMess.Label;
                            CurrentExchangeEntity.IncomeItem.Size = returnedMess.Size;

                            // Several candidate sheets: the item details are kept, but the sheet
                            // is left for SetSelectedEntity, so the result stays false.
                            if (returnedMess.SheetsList != null && returnedMess.SheetsList.Count > 0)
                            {
                                SetCollectionEntity(ConvertListForSelection(returnedMess.SheetsList));
                                await Navigator.NotifyNavigation(NavigationCommand.ListEntitySelector, this);
                            }
                            else
                            {
                                CurrentExchangeEntity.Sheet.SheetCode = returnedMess.SheetCode;
                                CurrentExchangeEntity.Sheet.SheetIndex = returnedMess.SheetIndex;
                                // ClientName is split on spaces and the first word is dropped, so
                                // "A B C" gives ClientName "B" and ClientSurname "C".
                                String[] splitted = returnedMess.ClientName.Split(' ');
                                CurrentExchangeEntity.Sheet.ClientName = splitted[1];
                                CurrentExchangeEntity.Sheet.ClientSurname = splitted[2];
                                bResult = true;
                            }
                        }
                        else
                        {
                            // Shows "message : code" when the server gave a message, otherwise a
                            // generic text ending with the error code.
                            if (!string.IsNullOrEmpty(returnedMess.ReturnedError.Message))
                                DisplayErrorToaster(string.Format("{0} : {1}", returnedMess.ReturnedError.Message, returnedMess.ReturnedError.Code), ErrorToaster.LENGTH_LONG);
                            else
                                DisplayErrorToaster("Erreur durant le retour de l'article. CodeEan13 : " + returnedMess.ReturnedError.Code, ErrorToaster.LENGTH_LONG);
                        }
                    }
                    else
                    {
                        DisplayErrorToaster(returnedMess.WarningStdMessage, ErrorToaster.LENGTH_SHORT);
                    }
                }
                else
                {
                    DisplayErrorToaster("Erreur durant le retour de l'article. Aucun message de retour reçu.", ErrorToaster.LENGTH_LONG);
                }
            }
            else
            {
                DisplayErrorToaster("Erreur durant le processus d'envoie/reception" + (string.IsNullOrEmpty(factory.ErrorMessage) ? "" : ": " + factory.ErrorMessage), ErrorToaster.LENGTH_LONG);
            }

            // The loading dialog is hidden after every branch above, since none of them return
            // early.
            UserDialogs.Instance.HideLoading();

            return bResult;
        }

        /// <summary>
        /// Sends the replacement code together with the income code and the sheet code and index
        /// stored by step one. On success it fills OutcomeItem and returns true.
        /// </summary>
        private async Task<bool> TakeoutItem(string sCode)
        {
            bool bResult = false;
            ExchangeMessageFactory factory = null;
            ExchangeGetMessage returnedMess = null;

            UserDialogs.Instance.ShowLoading("Pointage échange ...");

            factory = new ExchangeMessageFactory();
            returnedMess = await Task.Factory.StartNew(() => factory.TakeoutItem(CurrentExchangeEntity.IncomeItem.CodeEan13, sCode, CurrentExchangeEntity.Sheet.SheetCode, CurrentExchangeEntity.Sheet.SheetIndex));

            if (factory.SendProcessOk)
            {
                if (returnedMess != null)
                {
                    if (string.IsNullOrEmpty(returnedMess.WarningStdMessage))
                    {
                        if (!returnedMess.HasError)
                        {
                            InputLabel = returnedMess.Code;

                            CurrentExchangeEntity.OutcomeItem.CodeEan13 = sCode;
                            CurrentExchangeEntity.OutcomeItem.CodeProduct = returnedMess.Code;
                            CurrentExchangeEntity.OutcomeItem.Category = returnedMess.Category;
                            CurrentExchangeEntity.OutcomeItem.Label = returnedMess.Label;
                            CurrentExchangeEntity.OutcomeItem.Size = returnedMess.Size;

                            // A category change between the two items only triggers an alert; the
                            // exchange still counts as successful.
                            if (CurrentExchangeEntity.OutcomeItem.Category != CurrentExchangeEntity.IncomeItem.Category)
                            {
                                // Alerts are queued on the main thread and not awaited, so the
                                // success toast below is shown without waiting for them to be
                                // dismissed.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    UserDialogs.Instance.Alert("Ces deux articles ne sont pas de la même catégorie.", "Changement de catégorie", "OK");
                                });
                            }

                            if(returnedMess.HasWarning)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    UserDialogs.Instance.Alert(returnedMess.WarningMessage, "Informations", "OK");
                                });
                            }

                            DisplayInfoToaster("Echange réussi. Vous pouvez continuer les échanges.", ErrorToaster.LENGTH_LONG);
                            bResult = true;
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(returnedMess.ReturnedError.Message))
                                DisplayErrorToaster(string.Format("{0} : {1}", returnedMess.ReturnedError.Message, returnedMess.ReturnedError.Code), ErrorToaster.LENGTH_LONG);
                            else
                                DisplayErrorToaster("Erreur durant le retour de l'article. CodeEan13 : " + returnedMess.ReturnedError.Code, ErrorToaster.LENGTH_LONG);
                        }
                    }
                    else
                    {
                        DisplayErrorToaster(returnedMess.WarningStdMessage, ErrorToaster.LENGTH_SHORT);
                    }
                }
                else
                {
                    DisplayErrorToaster("Erreur durant le retour de l'article. Aucun message de retour reçu.", ErrorToaster.LENGTH_LONG);
                }
            }
            else
            {
                DisplayErrorToaster("Erreur durant le retour de l'article" + (string.IsNullOrEmpty(factory.ErrorMessage) ? "" : ": " + factory.ErrorMessage), ErrorToaster.LENGTH_LONG);
            }

            UserDialogs.Instance.HideLoading();

            return bResult;
        }

        /// <summary>
        /// Flips between manual and scan entry, clearing the typed code each time manual entry
        /// opens.
        /// </summary>
        private void OnScanModeChanged()
        {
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
        /// Sets each sheet's NameEntity to "ClientName ClientSurname" for display in the selector;
        /// the same sheet objects are returned, so the input list's items are modified.
        /// </summary>
        private List<BaseEntity> ConvertListForSelection(List<ExchangeSheetEntity> lSheetEntities)
        {
            List<BaseEntity> lResult = new List<BaseEntity>();

            foreach (ExchangeSheetEntity item in lSheetEntities)
            {
                item.NameEntity = string.Format("{0} {1}", item.ClientName, item.ClientSurname);
                lResult.Add(item);
            }

            return lResult;
        }

        /// <summary>
        /// Item1 true means the exchange must be blocked: either the server reports the sheet
        /// opened (ResultCode 1 with no error or warning), or the request itself failed. Item2
        /// carries the reason.
        /// </summary>
        private async Task<(bool, string)> CheckRentSheetIsOpened(string sSheetCode)
        {
            RentSheetMessageFactory messFactory = null;
            RentSheetGetMessage returnedMess = null;
            (bool, string) tResult = (false, string.Empty);

            UserDialogs.Instance.ShowLoading("Vérification FL ouverte ...");
            messFactory = new RentSheetMessageFactory();
            returnedMess = await Task.Run(() => messFactory.IsRentSheetOpened(sSheetCode));
            // A successful send with a null reply, another ResultCode, or an error or warning all
            // leave (false, empty), which lets the selection proceed.
            if (messFactory.SendProcessOk && returnedMess != null)
            {
                if (returnedMess.ResultCode == 1)
                {
                    if (!returnedMess.HasError && !returnedMess.HasWarning)
                    {
                        tResult.Item1 = true;
                        if (!string.IsNullOrEmpty(returnedMess.Message))
                            tResult.Item2 = returnedMess.Message;
                        else
                            tResult.Item2 = "La fiche de location ou est présent l'article est ouverte sur un poste";
                    }
                }
            }
            else if (!messFactory.SendProcessOk)
            {
                // A failed send is treated as blocking, with the factory's error appended to the
                // reason.
                tResult.Item1 = true;
                tResult.Item2 = "Vérification FL ouverte : " + messFactory.ErrorMessage;
            }

            UserDialogs.Instance.HideLoading();

            return tResult;
        }

        /// <summary>
        /// Hardware scanner reads take the same path as manual and camera input.
        /// </summary>
        protected override void OnReadScan(string readString)
        {
            if (InputComittedCmd.CanExecute(readString))
            {
                InputComittedCmd.Execute(readString);
            }
        }

        public override void OnReadCamera(string readString)
        {
            if (InputComittedCmd.CanExecute(readString))
            {
                InputComittedCmd.Execute(readString);
            }
        }
        #endregion

        #region IListEntitySelectorInterface
        /// <summary>
        /// Returns null if SetCollectionEntity has never been called.
        /// </summary>
        public List<BaseEntity> GetCollectionEntity()
        {
            return collectionEntityToChooseFrom;
        }

        /// <summary>
        /// The stored list ends up being the caller's list; an earlier list is cleared first, which
        /// also empties it for anyone else holding it.
        /// </summary>
        public void SetCollectionEntity(List<BaseEntity> collectionEntity)
        {
            if(collectionEntityToChooseFrom != null)
            {
                collectionEntityToChooseFrom.Clear();
            }
            else
            {
                collectionEntityToChooseFrom = new List<BaseEntity>();
            }

            collectionEntityToChooseFrom = collectionEntity;
        }

        /// <summary>
        /// Receives the user's choice from the selector: a valid, unopened sheet completes step
        /// one, while a null or non-sheet choice resets the whole exchange.
        /// </summary>
        public async Task SetSelectedEntity(BaseEntity selectedEntity)
        {
            var tCheckRes = new ValueTuple<bool, string>(false, string.Empty);
            if (selectedEntity != null)
            {
                if (selectedEntity is ExchangeSheetEntity)
                {
                    ExchangeSheetEntity exSheet = selectedEntity as ExchangeSheetEntity;
                    tCheckRes = await CheckRentSheetIsOpened(exSheet.SheetCode);
                    // Continues only when the open-sheet check did not block; a blocked sheet
                    // leaves step one incomplete, so the next scan is again treated as a return.
                    if (tCheckRes.Item1 == false)
                    {
                        // Uses the same space split as ReturnItem, dropping the first word and
                        // keeping the second and third as name and surname.
                        string[] splitted = exSheet.ClientName.Split(' ');
                        exSheet.ClientName = splitted[1];
                        exSheet.ClientSurname = splitted[2];
                        CurrentExchangeEntity.Sheet = exSheet;
                        // Marks step one done, so the next committed code is processed as the
                        // replacement item.
                        bIsFirstItemScanned = true;
                    }
                    else
                    {
                        DisplayErrorToaster(tCheckRes.Item2 + @" Echange impossible", ErrorToaster.LENGTH_SHORT);
                    }
                }
                else
                {
                    // Any selected entity that is not an ExchangeSheetEntity cannot supply a
                    // sheet, so the exchange restarts from scratch.
                    DisplayWarningToaster("Problème à la conversion après séléction", ErrorToaster.LENGTH_LONG);
                    ResetData();
                }
            }
            else
            {
                // A null selection, such as the selector closing without a choice, also discards
                // the returned item already recorded.
                ResetData();
                DisplayWarningToaster("Aucun éléments n'a été choisi", ErrorToaster.LENGTH_LONG);
            }
        }
        #endregion
    }
}
