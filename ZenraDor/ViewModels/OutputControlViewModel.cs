/*
 * Drives an output-check screen where the user scans, photographs or types codes and builds a
 * sheet of items on the server, identified by ControlledItemList.SkimanSheetCode. Codes that match
 * the following-card pattern are only stored locally. Other codes go through
 * OutputControlMessageFactory and, when accepted, are added to an observable list that starts with
 * a synthetic header row. Commands run server calls on background tasks and send list and
 * selection changes back with Device.BeginInvokeOnMainThread, so ControlledItemList and
 * SelectedItem are shared across threads. Validation first gets any missing customer name, then
 * links the card if one is attached, then validates the sheet; backing out with items asks the
 * user and deletes the server sheet.
 */
using Acr.UserDialogs;
using ZenraDor.Controllers;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.OutputControl;
using ZenraDor.Helpers;
using ZenraDor.Platform.Common;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.Platform.Common.MessageFactory;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZenraDor.ViewModels
{
    public class OutputControlViewModel : ConnectedMenuViewModel
    {
        #region ATTRIBUTES

        /// <summary>
        /// Holds the sheet code and the observable Items shown on screen. Items starts with the
        /// header row built by GetOutputControlHeader, so every "has items" test in this class
        /// filters out IsHeader entries.
        /// </summary>
        OutputControlCollection controlledItems;
        [DataMember]
        public OutputControlCollection ControlledItemList
        {
            get { return controlledItems; }
            set
            {
                if (controlledItems != value)
                {
                    controlledItems = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The row that the popup menu, item-setting navigation and deletion act on. It is
        /// highlighted through BackgroundColor and cleared back to white by UnselectControlledItem.
        /// AskUserForDelete reads it from a background task, so it has to stay set until the delete
        /// call has been made.
        /// </summary>
        OutputControlEntity selectedItem;
        [DataMember]
        public OutputControlEntity SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (selectedItem != value)
                {
                    selectedItem = value;
                    OnPropertyChanged();
                }
            }
        }

        string customerCode;
        [DataMember]
        public string CustomerCode
        {
            get { return customerCode; }
            set
            {
                if (customerCode != value)
                {
                    customerCode = value;
                    OnPropertyChanged();
                }
            }
        }

        string customerName;
        [DataMember]
        public string CustomerName
        {
            get { return customerName; }
            set
            {
                if (customerName != value)
                {
                    customerName = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Set together with IsFollowingCardLinked when a following-card code is read, and cleared
        /// together with it on detach and in ResetData. It stays local until ValidSkimanSheet sends
        /// the link to the server.
        /// </summary>
        string followingCardNumber;
        [DataMember]
        public string FollowingCardNumber
        {
            get { return followingCardNumber; }
            set
            {
                if (followingCardNumber != value)
                {
                    followingCardNumber = value;
                    OnPropertyChanged();
                }
            }
        }

        bool isFollowingCardLinked;
        [DataMember]
        public bool IsFollowingCardLinked
        {
            get { return isFollowingCardLinked; }
            set
            {
                if (isFollowingCardLinked != value)
                {
                    isFollowingCardLinked = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Shows the mode the user can switch to, not the current one: Keyboard.png while scanning
        /// and Barcode.png while typing.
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
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Kept as the opposite of IsScanInputActivated by OnScanModeChanged and ResetData.
        /// </summary>
        bool isManualInputActivated;
        [DataMember]
        public bool IsManualInputActivated
        {
            get { return isManualInputActivated; }
            set
            {
                if (isManualInputActivated != value)
                {
                    isManualInputActivated = value;
                    OnPropertyChanged();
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
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Receives the raw scan or camera text before it is processed, and is cleared only after
        /// an item has been added successfully. On failure the code stays visible.
        /// </summary>
        string inputItemCode;
        [DataMember]
        public string InputItemCode
        {
            get { return inputItemCode; }
            set
            {
                if (inputItemCode != value)
                {
                    inputItemCode = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion

        #region COMMANDS

        /// <summary>
        /// All command objects are created in BindCommands, not in the constructors.
        /// </summary>
        public ICommand ControlItemCmd { get; set; }
        public ICommand ValidationCmd { get; private set; }
        public ICommand ChangeScanModeCmd { get; set; }
        public ICommand DisplayFollowingCardCmd { get; set; }
        public ICommand ItemSelectedCmd { get; set; }
        public ICommand DisplayCustomerNameCmd { get; set; }
        public ICommand PopUpMenuCmd { get; set; }
        public ICommand StartCameraCmd { get; set; }

        #endregion

        public Entry ManualInputEntry { get; internal set; }

        /// <summary>
        /// ResetData runs after the base constructor, so the list, title and input mode start in
        /// their default state whichever constructor is used.
        /// </summary>
        public OutputControlViewModel(INavigationMediator navigationItem)
            : base(navigationItem)
        {
            // Attributes intialization
            ResetData();
        }

        public OutputControlViewModel(INavigationMediator navigationItem, IConnectionService connService)
            : base(navigationItem, connService)
        {
            // Attributes intialization
            ResetData();
        }

        #region COMMANDS INITIALIZATION

        /// <summary>
        /// The base commands are bound first; this override then assigns its own TitleTapedCommand
        /// and NavigateBackwardCmd along with the screen-specific commands.
        /// </summary>
        protected override void BindCommands()
        {
            base.BindCommands();

            // The CanExecute ties title taps to scan mode: the title switches to manual input only
            // while IsScanInputActivated is true.
            TitleTapedCommand = new Command(() => // ICommand object
            {
                // Switch between manual input/camera/laser scan 
                OnScanModeChanged();
            },
            () => // CanExecute
            {
                return IsScanInputActivated;
            });

            NavigateBackwardCmd = new Command(async () =>
            {
                // Defaults to true, so an empty list goes straight back. When items exist, the
                // confirmation also deletes the server sheet inside
                // WarnUserDataModificationInProgressAsync, and only an accepted answer resets and
                // navigates.
                bool bBackNavigationProcess = true;
                // Ask user the request confirmation return to previous screen if "Control button" already pressed
                // Positive user answer allow to return to previous screen and init data
                if (IsDataModificationInProgress())
                {
                    bBackNavigationProcess = await WarnUserDataModificationInProgressAsync();
                }
                if (bBackNavigationProcess)
                {
                    ResetData();
                    await Navigator.NotifyNavigation(NavigationCommand.GoBack, this);
                }
            });

            ChangeScanModeCmd = new Command(() =>
            {
                // Switch between manual input/camera/laser scan 
                OnScanModeChanged();
            });

            DisplayFollowingCardCmd = new Command(async () =>
            {
                await Task.Run(DisplayFollowingCardData);
            });

            // Clears the previous highlight first so that only one row is coloured. Header rows
            // and non-entity parameters are ignored, and the delete confirmation then opens from a
            // new task.
            ItemSelectedCmd = new Command<Object>(async (selectedRawItem) =>
            {
                if (selectedRawItem != null)
                {
                    UnselectControlledItem();

                    OutputControlEntity selectedOutputCtrlItem = selectedRawItem as OutputControlEntity;
                    if (selectedOutputCtrlItem != null && !selectedOutputCtrlItem.IsHeader)
                    {
                        SelectedItem = selectedOutputCtrlItem;
                        SelectedItem.BackgroundColor = Color.FromHex("99FFBB"); // Name = Claire, RGB code = #99FFBB, R= 153, G = 255, B = 187

                        // Display popup menu step
                        await Task.Factory.StartNew(AskUserForDelete);
                    }
                }
            });

            // A code that was typed manually flips the screen back to scan mode before it is
            // processed. ControlItemProcess runs on the thread pool and sends its own list updates
            // back to the main thread.
            ControlItemCmd = new Command<string>(async (string sCode) =>
            {
                if (IsManualInputActivated)
                {
                    OnScanModeChanged();
                }

                await Task.Run(() =>
                {
                    ControlItemProcess(sCode);
                });
            },
            (string sCode) =>
            {
                // Rejects null or empty codes when the command is invoked through its CanExecute
                // check.
                return !string.IsNullOrEmpty(sCode);
            });

            DisplayCustomerNameCmd = new Command(async () =>
            {
                CustomerName = await AskUserForCustomerName(CustomerName);
            });

            ValidationCmd = new Command(async () =>
            {
                await Task.Factory.StartNew(OutputControlValidation);
            });

            // The option list is built for each item. The setting option appears only when the
            // item needs a customer setting and has none yet, which is the same condition that
            // makes ControlItemProcess open the setting view on its own.
            PopUpMenuCmd = new Command<OutputControlEntity>(async (OutputControlEntity selectedItem) =>
            {
                var availableOption = new List<string>();
                string sUserChoice = null;

                string sDeleteItm = "Supprimer cette ligne";
                string sSetItem = "Faire le réglage de l'article";
                string sItmCategForecast = "Afficher planning catégorie article";
                availableOption.Add(sDeleteItm);
                if (selectedItem.IsCustomerSettingRequired && string.IsNullOrEmpty(selectedItem.CustomerSetting))
                {
                    availableOption.Add(sSetItem);
                }
                availableOption.Add(sItmCategForecast);

                // The choice is matched by plain string equality against the local labels above,
                // so changing a label's text changes it in the sheet and in the comparison at the
                // same time.
                sUserChoice = await UserDialogs.Instance.ActionSheetAsync("Choisissez une action", "Retour", null, System.Threading.CancellationToken.None, availableOption.ToArray());
                // Set only after the sheet closes, so the navigation targets and AskUserForDelete
                // find the item the menu was opened for.
                SelectedItem = selectedItem;

                // check if pop up closed manually by user
                if (!string.IsNullOrEmpty(sUserChoice))
                {
                    if (sUserChoice == sDeleteItm)
                    {
                        // The selection is deliberately left in place here because the delete flow
                        // reads SelectedItem. The navigation branches below clear it only after
                        // the navigation call has completed.
                        AskUserForDelete();
                    }
                    else if (sUserChoice == sSetItem)
                    {
                        await Navigator.NotifyNavigation(NavigationCommand.GoNext, this);
                        UnselectControlledItem();
                    }
                    else if (sUserChoice == sItmCategForecast)
                    {
                        await Navigator.NotifyNavigation(NavigationCommand.ItmCategForecast, this);
                        UnselectControlledItem();
                    }
                    else
                    {
                        // A non-empty answer that matches none of the three labels only clears the
                        // selection.
                        UnselectControlledItem();
                    }
                }
            },
            (OutputControlEntity selectedItm) =>
            {
                return selectedItm != null && !selectedItm.IsHeader;
            });

            StartCameraCmd = new Command(() =>
            {
                Navigator.NotifyNavigation(NavigationCommand.PopupCameraPage, this);
            });

        }

        #endregion

        #region BUSINESS METHODS

        /// <summary>
        /// Runs off the UI thread. A code that matches the following-card pattern never reaches the
        /// server and simply replaces any card already attached. Any other code is sent with the
        /// sheet code and the current customer code and name, and the outcome is reported through
        /// toasters.
        /// </summary>
        void ControlItemProcess(string sCode)
        {
            // Process following card association or item deletion
            if (Regex.IsMatch(sCode, RegexHelper.Ean13FollowingCardPatern))
            {
                FollowingCardNumber = sCode;
                IsFollowingCardLinked = true;
                DisplayInfoToaster("Carte suiveuse " + FollowingCardNumber + " associée");
            }
            else
            {
                // Display pop up screen to block display in waiting process
                UserDialogs.Instance.ShowLoading("Pointage en cours...");

                OutputControlMessageFactory factory = new OutputControlMessageFactory();
                OutputControlEntity outputItem = factory.AddItemOnSkimanSheet(ControlledItemList.SkimanSheetCode, sCode,
            CustomerCode, CustomerName, string.Empty, string.Empty);

                if (factory.SendProcessOk)
                {
                    // UI code specific : BeginInvokeOnMainThread used because of activeview list resf in a different code chunk
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        AddOutputControlItemInList(outputItem);
                        SelectedItem = outputItem;
                        InputItemCode = string.Empty;
                    });

                    // A warning still counts as a successful add: the item is in the list and the
                    // warning text replaces the usual "added" toaster.
                    if (outputItem.HasWarning)
                    {
                        DisplayWarningToaster(outputItem.WarningMessage);
                    }
                    else
                    {
                        DisplayInfoToaster("Article " + outputItem.ItemCode + " ajouté");
                    }

                    // Setting need : navigation to real match view
                    if (outputItem.IsCustomerSettingRequired && string.IsNullOrEmpty(outputItem.CustomerSetting))
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Navigator.NotifyNavigation(NavigationCommand.GoNext, this);
                        });

                    }
                }
                else if (outputItem != null)
                {
                    // Failure with a returned entity: its own error message is shown when it has
                    // one, otherwise a generic message is shown.
                    if (outputItem.HasError)
                    {
                        if (!string.IsNullOrEmpty(outputItem.ReturnedError.Message))
                        {
                            DisplayErrorToaster(outputItem.ReturnedError.Message);
                        }
                        else
                        {
                            DisplayErrorToaster("Erreur durant l'ajout de l'article");
                        }
                    }
                    else
                    {
                        DisplayErrorToaster("Erreur durant l'ajout de l'article");
                    }
                }
                else
                {
                    // No entity came back. The factory error is appended when present, for example
                    // ErrorMessage "timeout" gives the generic text followed by ": timeout"; an
                    // empty ErrorMessage adds nothing.
                    DisplayErrorToaster("Erreur durant l'ajout de l'article" + (string.IsNullOrEmpty(factory.ErrorMessage) ? "" : ": " + factory.ErrorMessage));
                }

                // Reached on success and on every failure branch, so the loading overlay opened
                // above is always closed for non-card codes.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// A display-only row whose fields hold the column titles. Because its CustomerName is
        /// non-empty, it drops out of the missing-name filters in CheckMissingCustomerName and
        /// ValidSkimanSheet even though those filters do not test IsHeader.
        /// </summary>
        OutputControlEntity GetOutputControlHeader()
        {
            return new OutputControlEntity()
            {
                ItemCode = "Code",
                ItemName = "Libellé",
                ItemCategory = "Catég.",
                ItemSize = "Taille",
                CustomerName = "Client",
                CustomerSetting = "Régl.",
                BackgroundColor = Color.FromHex("D9D9D9"), // "Name = Gainsboro, RGB code = #D9D9D9, R= 217, G = 217, B = 217"
                IsHeader = true
            };
        }

        /// <summary>
        /// Empties the previous collection, then replaces the whole OutputControlCollection, which
        /// raises the ControlledItemList change. Only Items is assigned, so the new instance gets
        /// no sheet code here.
        /// </summary>
        void InitOutputControlItemList()
        {
            if (ControlledItemList != null)
            {
                ControlledItemList.Items.Clear();
            }

            ControlledItemList = new OutputControlCollection()
            {
                Items = new ObservableCollection<OutputControlEntity>() { GetOutputControlHeader() }
            };
        }

        /// <summary>
        /// Banalised items are always appended, even when their code repeats. Other items are
        /// de-duplicated by ItemCode: scanning the same non-banalised code twice calls the server
        /// twice but leaves one row.
        /// </summary>
        void AddOutputControlItemInList(OutputControlEntity outputItem)
        {
            if (outputItem.IsBanalised)
            {
                ControlledItemList.Items.Add(outputItem);
            }
            else
            {
                // Test if item not already in list
                if (!ControlledItemList.Items.Any(i => i.ItemCode == outputItem.ItemCode))
                {
                    ControlledItemList.Items.Add(outputItem);
                }
            }
        }

        /// <summary>
        /// Laser scans take the same path as manual input: the code is shown, then passed to
        /// ControlItemCmd.
        /// </summary>
        protected override void OnReadScan(string readString)
        {
            InputItemCode = readString;
            ControlItemCmd.Execute(readString);
        }

        /// <summary>
        /// Camera reads are handled exactly like laser scans.
        /// </summary>
        public override void OnReadCamera(string readString)
        {
            InputItemCode = readString;
            ControlItemCmd.Execute(readString);
        }

        /// <summary>
        /// Starting from the reset state, the first call gives manual on, scan off and the Barcode
        /// icon with the input cleared; the next call restores scan on and the Keyboard icon.
        /// </summary>
        void OnScanModeChanged()
        {
            IsManualInputActivated = !IsManualInputActivated;

            // Send code manually
            if (IsManualInputActivated)
            {
                InputItemCode = string.Empty;
                IsScanInputActivated = false;
                ScanModeBtnIcon = "Barcode.png"; // "Barcode" matching icon used, to show scan possiblity switch if activated
            }
            else // Send code by reading barcode
            {
                IsScanInputActivated = true;
                ScanModeBtnIcon = "Keyboard.png"; // "Keyboard" matching icon used, to show manual input possibility switch if activated
            }
        }

        /// <summary>
        /// Detaching only clears the local card fields and makes no server call, since the link is
        /// sent only during validation.
        /// </summary>
        void DisplayFollowingCardData()
        {
            string sTitle = "Carte suiveuse " + FollowingCardNumber + " associée";
            string sMsg = "Voulez-vous détacher la carte du pointage ?";

            UserDialogs.Instance.Confirm(new ConfirmConfig
            {
                Title = sTitle,
                Message = sMsg,
                OkText = "Détacher",
                CancelText = "Conserver",
                OnAction = (bool bRemove) =>
                {
                    // Process User answer
                    if (bRemove)
                    {
                        string sRemovedCardNumber = FollowingCardNumber;
                        FollowingCardNumber = string.Empty;
                        IsFollowingCardLinked = false;
                        DisplayInfoToaster("Carte suiveuse " + sRemovedCardNumber + " détachée du pointage");
                    }
                }
            });
        }

        /// <summary>
        /// Returns true only when the server accepts the link; on false ValidSkimanSheet stops, so
        /// the items and the attached card are kept for another attempt.
        /// </summary>
        bool LinkFollowingCardToSkimanSheet()
        {
            bool bDisplaySkimanSheet = false;

            // Display pop up screen to block display in waiting process
            UserDialogs.Instance.ShowLoading("Association fiche skiman - carte suiveuse");
            OutputControlMessageFactory factory = new OutputControlMessageFactory();
            OutputControlEntity followingCardMsg = factory.LinkFollowingCardToSkimanSheet(ControlledItemList.SkimanSheetCode, FollowingCardNumber, CustomerCode);
            // On failure, an error on the returned entity takes priority over a warning; if the
            // entity has neither, no toaster is shown.
            if (factory.SendProcessOk)
            {
                bDisplaySkimanSheet = true;
                DisplayInfoToaster("Carte suiveuse " + FollowingCardNumber + " associée au pointage");
            }
            else if (followingCardMsg != null)
            {
                if (followingCardMsg.HasError)
                {
                    DisplayErrorToaster(followingCardMsg.ReturnedError.Message);
                }
                // Warning case not expected but added for completeness
                else if (followingCardMsg.HasWarning)
                {
                    DisplayWarningToaster(followingCardMsg.WarningMessage);
                }
            }
            else
            {
                // No entity came back, so the factory's own error text is appended when it has
                // one.
                DisplayErrorToaster("Erreur durant l'association de la carte suiveuse" + (string.IsNullOrEmpty(factory.ErrorMessage) ? "" : ": " + factory.ErrorMessage));
            }
            UserDialogs.Instance.HideLoading();

            return bDisplaySkimanSheet;
        }

        /// <summary>
        /// Base state is reset first. The mode flags are set to the same pair OnScanModeChanged
        /// uses for scan mode, and the list is rebuilt last.
        /// </summary>
        public override void ResetData()
        {
            base.ResetData();

            // Attributes intialization
            FollowingCardNumber = string.Empty;
            IsFollowingCardLinked = false;
            Title = "Pointage de sortie";
            ScanModeBtnIcon = "Keyboard.png"; // "Keyboard" matching icon used, to show manual input possibility switch if al
            IsManualInputActivated = false;
            IsScanInputActivated = true;
            CustomerName = string.Empty;
            CustomerCode = string.Empty;
            InitOutputControlItemList();
        }

        /// <summary>
        /// Resets first, which discards any current list and card, then stores the customer code
        /// and name supplied by the caller.
        /// </summary>
        public void InitializeData(string code, string name)
        {
            ResetData();

            // From sign after validation 
            CustomerCode = code;
            CustomerName = name;
        }

        void UnselectControlledItem()
        {
            if (SelectedItem != null)
            {
                SelectedItem.BackgroundColor = Color.White;
                SelectedItem = null;
            }
        }

        /// <summary>
        /// The whole flow runs on the main thread because it may show prompts. A list holding only
        /// the header warns the user and navigates back without calling ResetData.
        /// </summary>
        async void OutputControlValidation()
        {
            // UI code specific : interaction with Device not possible in Task so BeginInvokeOnMainThread needed
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Data validation only if minimum one item controlled
                if (ControlledItemList.Items.Where(i => !i.IsHeader).Count() > 0)
                {
                    // Process missing customer name necessity
                    string lastNameEntered;
                    // The prompt is only considered when no screen-wide name is set.
                    // CheckMissingCustomerName seeds lastNameEntered with a name already on an
                    // item, which skips the loop entirely.
                    if (string.IsNullOrEmpty(CustomerName) && CheckMissingCustomerName(out lastNameEntered))
                    {

                        // The prompt has no cancel button, so the loop repeats until a non-empty
                        // name is given, and that name becomes the screen-wide CustomerName.
                        while (string.IsNullOrEmpty(lastNameEntered))
                        {
                            lastNameEntered = await AskUserForCustomerName(string.Empty, false, "Entrer un prénom client pour les articles :");
                        }

                        CustomerName = lastNameEntered;
                    }
                    
                    // ValidSkimanSheet is required here because of pop up treatment just above (must be done in main thread)
                    await Task.Factory.StartNew(ValidSkimanSheet);
                }
                else
                {
                    DisplayWarningToaster("Aucun article : pointage de sortie annulé");
                    await Navigator.NotifyNavigation(NavigationCommand.GoBack, this);
                }
            });
        }

        /// <summary>
        /// If a following card is attached, the link must succeed before validation starts. On
        /// success the screen is reset and the main screen is shown; on failure the factory error
        /// is displayed and all data is kept.
        /// </summary>
        void ValidSkimanSheet()
        {
            bool bDataValidationInProgress = true;

            // Follwing card association to skimanSheet requested
            if (IsFollowingCardLinked)
            {
                bDataValidationInProgress = LinkFollowingCardToSkimanSheet();
            }

            if (bDataValidationInProgress)
            {
                // Display pop up screen to block display in waiting process
                UserDialogs.Instance.ShowLoading("Validation du pointage");

                // For customer setting required item with no selling need customer name recording
                // With all matching output item
                IEnumerable<string> itemNumbersToset = ControlledItemList.Items.Where(i => i.IsCustomerNameRequired && string.IsNullOrEmpty(i.CustomerName)).Select(i => i.SkimanIndiceNumber);

                OutputControlMessageFactory factory = new OutputControlMessageFactory();
                factory.ValidSkimanSheet(ControlledItemList.SkimanSheetCode, CustomerName, itemNumbersToset);

                // Hide info pop up screen
                UserDialogs.Instance.HideLoading();

                if (factory.SendProcessOk)
                {
                    // UI code specific : interaction with Device not possible in Task so BeginInvokeOnMainThread needed
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayInfoToaster("Pointage de sortie validé");
                        ResetData();
                        Navigator.NotifyNavigation(NavigationCommand.MainScreen, this);
                    });
                }
                else
                {
                    DisplayErrorToaster(factory.ErrorMessage);
                }
            }
        }

        /// <summary>
        /// Returns true once at least one non-header row exists; a list holding only the header
        /// gives false.
        /// </summary>
        protected override bool IsDataModificationInProgress()
        {
            return ControlledItemList.Items.Where(i => !i.IsHeader).Count() > 0;
        }

        /// <summary>
        /// Confirms discarding the sheet and, on acceptance, deletes it on the server and reports
        /// the outcome. It returns the user's answer whether or not the deletion succeeded.
        /// </summary>
        protected override async Task<bool> WarnUserDataModificationInProgressAsync()
        {
            string sTitle = "Une fiche skiman est en cours de création";
            string sMsg = "Les données seront perdues, voulez-vous les supprimer ?";
            string sAcceptMsg = "Supprimer";
            string sDenyMsg = "Annuler";

            bool bUserChoice = await UserDialogs.Instance.ConfirmAsync(sMsg, sTitle, sAcceptMsg, sDenyMsg);

            // data reseted if requested
            if (bUserChoice)
            {
                OutputControlMessageFactory factory = new OutputControlMessageFactory();
                UserDialogs.Instance.ShowLoading("Suppression de la fiche skiman");
                await Task.Factory.StartNew(() => factory.DeleteSkimanSheet(this.ControlledItemList.SkimanSheetCode));
                UserDialogs.Instance.HideLoading();

                if (factory.SendProcessOk)
                {
                    DisplayInfoToaster("Fiche skiman supprimée");
                }
                else
                {
                    DisplayErrorToaster("Impossible de supprimer la fiche skiman");
                }
            }

            return bUserChoice;
        }

        /// <summary>
        /// The confirmation callback runs the delete on a background task, using the selected
        /// item's own sheet code and ItemCode. Removing the row and clearing SelectedItem are
        /// queued to the main thread in that order, so the removal still sees the item.
        /// </summary>
        void AskUserForDelete()
        {
            string sTitle = "Pointage de sortie";
            string sMsg = "Voulez-vous supprimer cette ligne ?";

            UserDialogs.Instance.Confirm(new ConfirmConfig
            {
                Title = sTitle,
                Message = sMsg,
                OkText = "Supprimer",
                CancelText = "Annuler",
                OnAction = (bool deleteItem) =>
                    {
                        // Process User answer
                        if (deleteItem)
                        {
                            Task.Run(() =>
                                {
                                    if (SelectedItem != null)
                                    {
                                        // Display pop up screen to block display in waiting process
                                        UserDialogs.Instance.ShowLoading("Suppression de l'article");

                                        OutputControlMessageFactory factory = new OutputControlMessageFactory();
                                        OutputControlEntity deletMsg = factory.DeleteSkimanSheetItem(SelectedItem.SkimanSheetCode, SelectedItem.ItemCode);
                                        if (factory.SendProcessOk)
                                        {
                                            DisplayInfoToaster("Element supprimé");
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                // RemoveItemFromList request to be in main thread
                                                RemoveItemFromList(SelectedItem);
                                            });
                                        }
                                        else if (deletMsg != null)
                                        {
                                            // When the returned entity carries no error, no
                                            // toaster is shown for that failure.
                                            if (deletMsg.HasError)
                                            {
                                                DisplayErrorToaster(deletMsg.ReturnedError.Message);
                                            }
                                        }
                                        else
                                        {
                                            DisplayErrorToaster("Erreur durant la suppression de l'élèment");
                                        }

                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            // UI code specific : interaction with Device not possible in Task so BeginInvokeOnMainThread needed
                                            // selected item treatment shall be processed after delete service call
                                            SelectedItem = null;
                                        });

                                        // Hide info pop up screen
                                        UserDialogs.Instance.HideLoading();
                                    }
                                });
                        }
                        else
                        {
                            // A refused deletion only drops the selection reference.
                            SelectedItem = null;
                        }
                    }
            });
        }

        /// <summary>
        /// Removes by reference; an entity that is not in Items leaves the list unchanged.
        /// </summary>
        void RemoveItemFromList(OutputControlEntity ouputControlItem)
        {
            ControlledItemList.Items.Remove(ouputControlItem);
        }

        /// <summary>
        /// Returns true when some row needs a customer name and lacks one. lastNameEntered gets the
        /// first name already set on a non-header row, or stays empty. For example, row A needs a
        /// name and has none while row B has name "N": the method returns true with "N", so
        /// validation uses "N" without prompting.
        /// </summary>
        bool CheckMissingCustomerName(out string lastNameEntered)
        {
            bool bMissingCustomerFound = false;
            lastNameEntered = string.Empty;

            // user selling need check
            if (ControlledItemList.Items.Any(i => i.IsCustomerNameRequired && string.IsNullOrEmpty(i.CustomerName)))
            {
                bMissingCustomerFound = true;

                OutputControlEntity entityWithLastName = ControlledItemList.Items.FirstOrDefault(pOut => !string.IsNullOrEmpty(pOut.CustomerName) && !pOut.IsHeader);
                if (entityWithLastName != null)
                {
                    lastNameEntered = entityWithLastName.CustomerName;
                }
            }

            return bMissingCustomerFound;
        }

        /// <summary>
        /// A non-empty displayMsg replaces the built message; otherwise the wording depends on
        /// whether a current name exists. The entry always starts blank. A cancelled prompt returns
        /// currentName unchanged, while OK on an empty entry returns an empty string.
        /// </summary>
        async Task<string> AskUserForCustomerName(string currentName, bool displayCancelBtn = true, string displayMsg = "")
        {
            string customerName = currentName;

            string sMsg = string.Empty;
            if (string.IsNullOrEmpty(displayMsg))
            {
                if (string.IsNullOrEmpty(customerName))
                {
                    sMsg = "Entrer un prénom pour les prochains articles :";
                }
                else
                {
                    sMsg = "Prénom actuel : " + customerName + "\nModifier le prénom pour les prochains articles :";
                }
            }
            else
            {
                sMsg = displayMsg;
            }

            var promptConfig = new PromptConfig
            {
                Message = sMsg,
                Text = string.Empty,
                Placeholder = "Prénom",
                OkText = "Valider",
                CancelText = (displayCancelBtn ? "Annuler" : null),
                InputType = InputType.Name
            };
                
            var result = await UserDialogs.Instance.PromptAsync(promptConfig);
            if (result.Ok)
            {
                customerName = result.Text;
            }

            return customerName;
        }
        #endregion
    }
}
