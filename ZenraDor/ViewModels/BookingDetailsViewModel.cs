/*
 * Drives a booking check-in screen. It loads a booking's items, lets the user link each item to a
 * scanned or typed article code, add extra articles, attach a following card and validate the
 * resulting skiman sheet. InitializeData resets state, loads the booking on a background task and
 * then selects the first unlinked item. Hardware scans and camera reads both go through
 * LinkItemCmd into LinkBookingWithItem. BookingDetails.SkimanSheetCode is refreshed from each
 * successful link and then sent back to the server for extras, following-card association,
 * deletions, validation and abandonment. Server calls run off the UI thread, and changes to bound
 * items are posted back with Device.BeginInvokeOnMainThread.
 */
#region [Usings]

using Acr.UserDialogs;
using ZenraDor.Controllers;
using ZenraDor.Entities.BookingDetails;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.OutputControl;
using ZenraDor.Helpers;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.Platform.Common.MessageFactory;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

#endregion [Usings]

namespace ZenraDor.ViewModels
{
    /// <summary>
    /// Keeps two input modes, scan and manual entry, that are mutually exclusive. It also tracks
    /// one highlighted item, and holds a following-card number locally until validation sends it.
    /// </summary>
    public class BookingDetailsViewModel : ConnectedMenuViewModel
    {
        private BookingDetails bookingDetails;
        private BookingDetailsItem selectedItem;
        private bool isFollowingCardLinked = false;
        private string followingCardNumber;
        private string customerCode;
        private string scanModeBtnIcon;
        /// <summary>
        /// Always the inverse of isScanInputActivated once OnScanModeChanged or ResetData has run;
        /// the constructors start in scan mode.
        /// </summary>
        private bool isManualInputActivated;
        private bool isScanInputActivated;
        private string inputItemCode;

        /// <summary>
        /// Both constructors set the same starting state that ResetData restores: scan mode active,
        /// the keyboard icon offered to switch to manual entry.
        /// </summary>
        public BookingDetailsViewModel(INavigationMediator navigationItem) : base(navigationItem)
        {
            Title = "Pointage de réservation";
            ScanModeBtnIcon = "Keyboard.png";
            IsManualInputActivated = false;
            IsScanInputActivated = true;
        }

        public BookingDetailsViewModel(INavigationMediator navigationItem, IConnectionService connService)
            : base(navigationItem, connService)
        {
            Title = "Pointage de réservation";
            ScanModeBtnIcon = "Keyboard.png";
            IsManualInputActivated = false;
            IsScanInputActivated = true;
        }

        /// <summary>
        /// A plain auto-property that raises no change notification. It is set by InitializeData
        /// and cleared by ResetData, and is sent with every link, add and validation call.
        /// </summary>
        public string BookingCode { get; set; }

        [DataMember]
        public BookingDetails BookingDetails
        {
            get => bookingDetails;

            set
            {
                if (bookingDetails != value)
                {
                    bookingDetails = value;
                    OnPropertyChanged(nameof(BookingDetails));
                }
            }
        }

        [DataMember]
        public BookingDetailsItem SelectedItem
        {
            get => selectedItem;

            set
            {
                if (selectedItem != value)
                {
                    selectedItem = value;
                    OnPropertyChanged(nameof(SelectedItem));
                }
            }
        }

        [DataMember]
        public bool IsFollowingCardLinked
        {
            get => isFollowingCardLinked;

            set
            {
                if (isFollowingCardLinked != value)
                {
                    isFollowingCardLinked = value;
                    OnPropertyChanged(nameof(IsFollowingCardLinked));
                }
            }
        }

        [DataMember]
        public string FollowingCardNumber
        {
            get => followingCardNumber;

            set
            {
                if (followingCardNumber != value)
                {
                    followingCardNumber = value;
                    OnPropertyChanged(nameof(FollowingCardNumber));
                }
            }
        }

        [DataMember]
        public string CustomerCode
        {
            get => customerCode;

            set
            {
                if (customerCode != value)
                {
                    customerCode = value;
                    OnPropertyChanged(nameof(CustomerCode));
                }
            }
        }

        [DataMember]
        public string ScanModeBtnIcon
        {
            get => scanModeBtnIcon;

            set
            {
                if (scanModeBtnIcon != value)
                {
                    scanModeBtnIcon = value;
                    OnPropertyChanged(nameof(ScanModeBtnIcon));
                }
            }
        }

        [DataMember]
        public bool IsManualInputActivated
        {
            get => isManualInputActivated;

            set
            {
                if (isManualInputActivated != value)
                {
                    isManualInputActivated = value;
                    OnPropertyChanged(nameof(IsManualInputActivated));
                }
            }
        }

        [DataMember]
        public bool IsScanInputActivated
        {
            get => isScanInputActivated;

            set
            {
                if (isScanInputActivated != value)
                {
                    isScanInputActivated = value;
                    OnPropertyChanged(nameof(IsScanInputActivated));
                }
            }
        }

        [DataMember]
        public string InputItemCode
        {
            get => inputItemCode;

            set
            {
                if (inputItemCode != value)
                {
                    inputItemCode = value;
                    OnPropertyChanged(nameof(InputItemCode));
                }
            }
        }

        public ICommand ChangeScanModeCmd { get; set; }

        public ICommand BookingItemSelectedCmd { get; set; }

        public ICommand DisplayFollowingCardCmd { get; set; }

        public ICommand LinkItemCmd { get; set; }

        public ICommand ValidationCmd { get; private set; }

        public ICommand AddExtraItemCmd { get; set; }

        public ICommand StartCameraCmd { get; set; }

        /// <summary>
        /// For accessor use.
        /// </summary>
        public Entry ManualInputEntry { get; internal set; }

        /// <summary>
        /// Highlight colour for the row currently targeted by a scan; every deselection resets rows
        /// to white.
        /// </summary>
        public Color SelectedColor => Color.FromHex("99FFBB");

        #region [Initialization]

        /// <summary>
        /// Builds every command of the screen. It runs as part of the base class's setup, so the
        /// commands exist before any scan or camera read calls LinkItemCmd.
        /// </summary>
        protected override void BindCommands()
        {
            base.BindCommands();

            // The CanExecute delegate enables this toggle only while scan mode is active.
            TitleTapedCommand = new Command(

                () =>
                {
                    OnScanModeChanged();
                },

                () =>
                {
                    return IsScanInputActivated;
                });

            // Backing out with linked items asks the user first. Confirming deletes the
            // server-side sheet inside WarnUserDataModificationInProgressAsync. Cancelling keeps
            // the page and its data untouched.
            NavigateBackwardCmd = new Command(

                async () =>
                {
                    bool proceedNavigation = true;
                    if (IsDataModificationInProgress())
                    {
                       proceedNavigation = await WarnUserDataModificationInProgressAsync();                       
                    }

                    if (proceedNavigation)
                    {
                        ResetData();
                        await Navigator.NotifyNavigation(NavigationCommand.GoBack, this);
                    }
                });

            ChangeScanModeCmd = new Command(

                () =>
                {
                    OnScanModeChanged();
                });

            // Runs the dialog through Task.Factory.StartNew. It uses the callback-based Confirm,
            // so the command completes once the dialog is requested, not when the user answers.
            DisplayFollowingCardCmd = new Command(

                async () =>
                {
                    await Task.Factory.StartNew(DisplayFollowingCardData);
                });

            BookingItemSelectedCmd = new Command<BookingDetailsItem>(

                (BookingDetailsItem selectedItem) =>
                {
                    if (selectedItem != null)
                    {
                        // Unselect or re-select same item
                        UnselectBookingItem();

                        SelectedItem = selectedItem;

                        // Ask user confirmation to delete item
                        if (SelectedItem.IsLinked)
                        {
                            AskUserForDelete();
                        }
                        // Display item
                        else
                        {
                            SelectedItem.BackgroundColor = SelectedColor;
                        }
                    }
                    else
                    {
                        DisplayErrorToaster("L'élément est null !");
                    }
                });

            // Scan, camera and manual entry all arrive here. If the user typed the code, the
            // screen flips back to scan mode before the link is attempted.
            LinkItemCmd = new Command<string>(

                async (string sCode) =>
                {
                    if (IsManualInputActivated)
                    {
                        OnScanModeChanged();
                    }

                    await LinkBookingWithItem(sCode);
                });

            // Validation needs at least one booking row. Missing links only trigger a
            // confirmation, so a partly checked booking can still be validated.
            ValidationCmd = new Command(async () =>
            {
                if (BookingDetails != null
                    && BookingDetails.BookingItems != null
                    && BookingDetails.BookingItems.Count > 0)
                {
                    // A row is missing when it has no linked article, whether it came from the
                    // booking or was added as an extra.
                    int nbItemMissing = BookingDetails.BookingItems.Count(b => !b.IsLinked); 
                    // True when every linked row is an extra. Example: two booked rows both
                    // unlinked plus one extra gives missing 2, linked 3 - 2 = 1, extras 1, so the
                    // flag is true. If one booked row were linked, linked would be 2 and the flag
                    // false.
                    bool isManualOuputControl = BookingDetails.BookingItems.Count(b=> b.IsExtra) == BookingDetails.BookingItems.Count - nbItemMissing;
                    bool bUserConfimation = true;
                    // Defaults to success so that, with no following card attached, the
                    // output-control step below still runs.
                    var tupFollowingResultSent = new Tuple<bool, string>(true, string.Empty);

                    // The dialog wording switches to the plural form when more than one row is
                    // missing.
                    if (nbItemMissing > 0)
                    {
                        string sItemMissing = nbItemMissing > 1 ? "articles" : "article";
                        string sTitle = "Pointage de réservation incomplet";
                        string sMess = $"{nbItemMissing} {sItemMissing} manquant, voulez-vous continuer ?";

                        bUserConfimation = await UserDialogs.Instance.ConfirmAsync(sMess, sTitle, "Valider", "Annuler");                    
                    }

                    if (bUserConfimation)
                    {
                        // Send follwing card data
                        if (IsFollowingCardLinked)
                        {
                            UserDialogs.Instance.ShowLoading("Association fiche skiman - carte suiveuse");
                            tupFollowingResultSent = await LinkFollowingCardToSkimanSheet();
                            UserDialogs.Instance.HideLoading();

                            if (tupFollowingResultSent.Item1)
                            {
                                DisplayInfoToaster($"Carte suiveuse {FollowingCardNumber} associée au pointage");
                            }
                        }

                        // Send output control
                        if (tupFollowingResultSent.Item1)
                        {
                            UserDialogs.Instance.ShowLoading();
                            // The flag computed above goes to ValidSkimanSheet. On success the
                            // screen is reset before navigating forward, so returning to this page
                            // starts empty.
                            var tupResultSent = await ValidSkimanSheet(isManualOuputControl);
                            UserDialogs.Instance.HideLoading();

                            if (tupResultSent.Item1)
                            {
                                DisplayInfoToaster("Ticket validé : le matériel a bien été attribué");
                                ResetData();
                                await Navigator.NotifyNavigation(NavigationCommand.GoNext, this);
                            }
                            else
                            {
                                DisplayErrorToaster(tupResultSent.Item2);
                            }
                        }
                        else
                        {
                            DisplayErrorToaster(tupFollowingResultSent.Item2);
                        }
                    }
                }
                else
                {
                    DisplayWarningToaster("Aucune données à valider.");
                }
            });

            // Adding an extra article needs an existing skiman sheet code. A booking row must
            // therefore have been linked first, since that is how the sheet code is obtained.
            AddExtraItemCmd = new Command(async () =>
            {
                var addedItemResult = new Tuple<OutputControlEntity, bool, string>(null, false, string.Empty);
                PromptResult ptResult = null;
                BookingDetailsItem firstBookingDetailsItem = null;
                string customerName = string.Empty;
                string customerSurname = string.Empty;
                string errorMsg = string.Empty;
                string sIndexForEmptyPtResa = string.Empty;
                // Display position of the new row. It stays 1 when the booking has no rows;
                // otherwise it is the row count plus one, so three existing rows give "4:...".
                int indexNumber = 1;

                if (BookingDetails != null && !string.IsNullOrEmpty(BookingDetails.SkimanSheetCode))
                {
                    // Deselects all rows before the prompt; this loop reads BookingItems, so it
                    // runs before the null check below.
                    UnselectBookingItem();
                    ptResult = await UserDialogs.Instance.PromptAsync("Scanner ou saisir le nouvel article", "Ajout d'un article",
                        "Valider", "Annuler");

                    // Cancelling the prompt does nothing, while confirming with empty text shows
                    // an error toast.
                    if (ptResult.Ok)
                    {
                        if (!string.IsNullOrEmpty(ptResult.Text))
                        {
                            // Get first BookingItem for datas
                            if (BookingDetails.BookingItems != null)
                            {
                                if (BookingDetails.BookingItems.Count > 0)
                                {
                                    firstBookingDetailsItem = BookingDetails.BookingItems.First();

                                    customerName = firstBookingDetailsItem.CustomerName;
                                    customerSurname = firstBookingDetailsItem.CustomerSurname;
                                    indexNumber = BookingDetails.BookingItems.Count + 1;
                                }
                                else
                                {
                                    // An index of "0" is sent when the booking has no rows;
                                    // otherwise the empty default from the method signature is
                                    // used.
                                    sIndexForEmptyPtResa = "0";
                                }
                            }
                            else
                            {
                                // Creates the collection so the new row can be added below even
                                // when the booking arrived without one.
                                BookingDetails.BookingItems = new System.Collections.ObjectModel.ObservableCollection<BookingDetailsItem>();
                                sIndexForEmptyPtResa = "0";
                            }

                            // Add extra item
                            UserDialogs.Instance.ShowLoading("Ajout du nouvel article");
                            addedItemResult = await AddExtraItemOnSkimanSheet(ptResult.Text, customerSurname, sIndexForEmptyPtResa);
                            UserDialogs.Instance.HideLoading();

                            // Item2 is the transport result from AddExtraItemOnSkimanSheet; the
                            // returned entity is then checked again for a server error code.
                            if (addedItemResult.Item2)
                            {
                                // Any result of zero or more is treated as acceptable, and only a
                                // negative code rejects the article. No error and no positive
                                // returned code yields 0.
                                if (ChekMessageConformity(addedItemResult.Item1, out errorMsg) >= 0)
                                {
                                    // Extra rows are created already linked and flagged extra.
                                    // This makes them count as linked during validation and as
                                    // removable rather than clearable in AskUserForDelete.
                                    BookingDetails.BookingItems.Add(new BookingDetailsItem()
                                    {
                                        Content = $"{indexNumber}:{addedItemResult.Item1.ItemCategory}>{customerSurname} {customerName}",
                                        IsLinked = true,
                                        IsExtra = true,
                                        LinkedItemCode = addedItemResult.Item1.ItemCode
                                    });

                                    if (addedItemResult.Item1.HasWarning)
                                    {
                                        DisplayWarningToaster(addedItemResult.Item1.WarningMessage);
                                    }
                                    else
                                    {
                                        DisplayInfoToaster($"Article {addedItemResult.Item1.ItemCode} ajouté");

                                    }

                                    // When the server asks for customer settings, the new row
                                    // becomes the selection so that DisplayItemSetting attaches
                                    // the settings entity to it.
                                    if(addedItemResult.Item1.IsCustomerSettingRequired)
                                    {
                                        SelectedItem = BookingDetails.BookingItems.Last();
                                        DisplayItemSetting(addedItemResult.Item1);
                                    }
                                }
                                else
                                {
                                    DisplayErrorToaster(errorMsg);
                                }
                            }
                            else
                            {
                                DisplayErrorToaster(addedItemResult.Item3);
                            }
                        }
                        else
                        {
                            DisplayErrorToaster("La saisie pour le nouvel article est vide !");
                        }
                    }
                }
                else
                {
                    DisplayWarningToaster("Fiche skiman inexistante\nVous devez d'abord saisir un article sur la réservation");
                }
            });


            // The Task returned by NotifyNavigation is not awaited here; the command returns as
            // soon as navigation is requested.
            StartCameraCmd = new Command(() =>
            {
                Navigator.NotifyNavigation(NavigationCommand.PopupCameraPage, this);
            });
        }

        #endregion [Initialization]

        #region [Scan Event Handling]

        /// <summary>
        /// Hardware scans and camera reads share the same path as manual entry, including the
        /// switch back to scan mode.
        /// </summary>
        protected override void OnReadScan(string readString)
        {
            LinkItemCmd.Execute(readString);
        }

        public override void OnReadCamera(string readString)
        {
            LinkItemCmd.Execute(readString);
        }

        #endregion [Scan Event Handling]

        /// <summary>
        /// Flips between scan and manual entry and keeps the two flags opposite. Entering manual
        /// mode clears any previous typed code. The icon always shows the mode the user can switch
        /// to next.
        /// </summary>
        private void OnScanModeChanged()
        {
            IsManualInputActivated = !IsManualInputActivated;

            if (IsManualInputActivated)
            {
                IsScanInputActivated = false;
                InputItemCode = string.Empty;
                ScanModeBtnIcon = "Barcode.png";
            }
            else
            {
                IsScanInputActivated = true;
                ScanModeBtnIcon = "Keyboard.png";
            }
        }

        #region [Data Initialization]

        /// <summary>
        /// Entry point for showing a booking. ResetData runs first so stale rows, selection and
        /// following card never mix with the new booking. Loading is fire-and-forget on the thread
        /// pool.
        /// </summary>
        public void InitializeData(string bookingCode, string customerCode)
        {
            ResetData();

            BookingCode = bookingCode;
            CustomerCode = customerCode;

            Task.Run(LoadBookingDetails);
        }

        /// <summary>
        /// Runs on a background thread. An empty BookingCode makes it do nothing at all, without
        /// showing or hiding the loader.
        /// </summary>
        private void LoadBookingDetails()
        {
            string sConcatDateLoc = string.Empty;

            if (!string.IsNullOrEmpty(BookingCode))
            {
                UserDialogs.Instance.ShowLoading("Chargement en cours...");

                BookingDetailsMessageFactory factory = new BookingDetailsMessageFactory();

                // The factory call blocks this background thread; SendProcessOk is read afterwards
                // to decide between success and failure.
                BookingDetails bookingDetails = factory.GetBookingDetails(BookingCode);

                if (factory.SendProcessOk)
                {
                    factory.DecodeBookingDetails(bookingDetails);

                    // Each row's display text comes from NameCateg when present; otherwise the
                    // size and localisation are split out of Content.
                    foreach (BookingDetailsItem bookingDetailsItem in bookingDetails.BookingItems)
                    {
                        if (!string.IsNullOrEmpty(bookingDetailsItem.NameCateg))
                        {
                            bookingDetailsItem.Content = bookingDetailsItem.NameCateg;
                        }
                        else
                        {
                            ParseContentSize(bookingDetailsItem);
                        }

                        ParseLocalizationDuration(bookingDetailsItem, ref sConcatDateLoc);

                        // Until a row is linked, LinkedItemCode holds its localisation and
                        // duration text; DeleteItemDataFromList puts this text back when a link is
                        // cleared.
                        bookingDetailsItem.LinkedItemCode = sConcatDateLoc;

                        // Must be cleared for each row: ParseLocalizationDuration only overwrites
                        // when a localisation exists and otherwise appends. Without this, a row
                        // with a duration but no localisation would inherit the previous row's
                        // text.
                        sConcatDateLoc = string.Empty;
                    }

                    // The bound property and row highlighting are set on the main thread because
                    // this method runs off it.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        BookingDetails = bookingDetails;
                        SelectNextBookingItem();
                    });                    
                }
                else
                {
                    // A failed load clears the data, shows an error and navigates back, all on the
                    // main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        BookingDetails = null;
                        DisplayErrorToaster("Erreur durant le chargement de la réservation");
                        Navigator.NotifyNavigation(NavigationCommand.GoBack, this);
                    });
                }

                UserDialogs.Instance.HideLoading();
            }
        }

        private void ParseContentSize(BookingDetailsItem details)
        {
            int index = 0;
            try
            {
                // LastIndexOf is used so only the final '@' and '(' count. A marker at position 0,
                // a missing ')' or a null Content throws and ends in the catch below.
                if ((index = details.Content.LastIndexOf('@')) > -1)
                {
                    details.ItmLocalization = details.Content.Substring(index);
                    details.Content = details.Content.Remove(index - 1);
                }
                
                if ((index = details.Content.LastIndexOf('(')) > -1)
                {
                    details.Size = details.Content.Substring(index + 1, details.Content.LastIndexOf(')') - (index + 1)); // Il n'y a pas de addOneOffset car l'index du '(' est équilibré avec le ' ' qui doit être supprimé
                    details.Content = details.Content.Remove(index - 1);
                }
            }
            catch
            {
                DisplayErrorToaster("Une erreur s'est produite lors du traitement des données");
            }
        }

        private void ParseLocalizationDuration(BookingDetailsItem details, ref string sConcat)
        {
            if (!string.IsNullOrEmpty(details.ItmLocalization))
            {
                sConcat = details.ItmLocalization + " ";
            }

            if (!string.IsNullOrEmpty(details.DateDuration))
            {
                sConcat += details.DateDuration;
            }
        }

        #endregion [Data Initialization]

        /// <summary>
        /// An empty code only warns. A code matching the following-card EAN-13 pattern is stored
        /// locally without any server call. Anything else is linked on the server to the selected
        /// row.
        /// </summary>
        private async Task LinkBookingWithItem(string sCode)
        {
            if (string.IsNullOrEmpty(sCode))
            {
                DisplayWarningToaster("Elément vide : aucune action possible");
            }
            // Scan a following card
            else if (Regex.IsMatch(sCode, RegexHelper.Ean13FollowingCardPatern))
            {
                // Scanning a second card replaces the first; the number is sent only when the
                // sheet is validated.
                FollowingCardNumber = sCode;
                IsFollowingCardLinked = true;
                DisplayInfoToaster($"Carte suiveuse {FollowingCardNumber} associée");
            }
            // Scan a booking item
            else
            {
                if (SelectedItem == null)
                {
                    DisplayWarningToaster("Vous devez sélectionner un élèment dans la liste avant le pointage");
                }
                else
                {
                    UserDialogs.Instance.ShowLoading("Pointage en cours...");

                    BookingDetailsMessageFactory factory = new BookingDetailsMessageFactory();

                    // The server call runs on the thread pool and uses the current BookingCode,
                    // sheet code and selected row.
                    BookingDetails returnedMess = await Task.Run(() => factory.LinkBookingWithItem(BookingCode, BookingDetails.SkimanSheetCode, SelectedItem, sCode));

                    if (factory.SendProcessOk)
                    {
                        DisplayInfoToaster($"Article {returnedMess.ItemCode} associé à l'élèment {SelectedItem.ItemCategory}");
                        // A null sheet code in the reply keeps the current one; otherwise the
                        // reply's code replaces it. This is where a first link supplies the code
                        // that later calls send.
                        BookingDetails.SkimanSheetCode = returnedMess.SkimanSheetCode ?? BookingDetails.SkimanSheetCode;

                        bool itemSettingDisplayed = false;
                        // When the server requires item settings, the loader is hidden early and
                        // the settings page is pushed. Automatic advance to the next row is then
                        // skipped, so SelectedItem still points at the row that owns ItemToSet.
                        if (returnedMess.IsSettingRequired.HasValue)
                        {
                            if (returnedMess.IsSettingRequired.Value == 1)
                            {
                                UserDialogs.Instance.HideLoading();
                                itemSettingDisplayed = true;
                                DisplayItemSetting(BookingDetails.SkimanSheetCode, returnedMess.SkimanSheetIndiceNumber, returnedMess.ItemCode, returnedMess.Parameters);
                            }
                        }

                        // The row is marked linked after any settings navigation has been queued.
                        // Its LinkedItemCode switches from the localisation text to the real
                        // article code.
                        SelectedItem.IsLinked = true;
                        SelectedItem.LinkedItemCode = returnedMess.ItemCode;
                        InputItemCode = string.Empty;

                        if(!itemSettingDisplayed)
                        {
                            // Without settings, the highlight moves to the next unlinked row so
                            // the user can keep scanning.
                            SelectNextBookingItem(true);
                        }
                    }
                    else
                    {
                        // A reply object on failure carries the server's own message; without one,
                        // the factory's error text is appended when available.
                        if (returnedMess != null)
                        {
                            DisplayWarningToaster(returnedMess.ReturnedMessage);
                        }
                        else
                        {
                            DisplayErrorToaster($"Erreur durant le pointage{(!string.IsNullOrEmpty(factory.ErrorMessage) ? ": " + factory.ErrorMessage : "")}");
                        }
                    }

                    UserDialogs.Instance.HideLoading();
                }
            }
        }

        /// <summary>
        /// Wraps the link reply in an OutputControlEntity for the row being set. It requires a
        /// non-null SelectedItem and navigates forward on the main thread.
        /// </summary>
        private void DisplayItemSetting(string skimanSheetCode, string skimanSheetIndiceNumber, string itemCode, List<ParamEntity> lParams)
        {
            OutputControlEntity ocEntity = new OutputControlEntity()
            {
                ItemCode = itemCode, 
                SkimanSheetCode = skimanSheetCode,
                SkimanIndiceNumber = skimanSheetIndiceNumber,
                Parameters = lParams
            };

            SelectedItem.ItemToSet = ocEntity;

            Device.BeginInvokeOnMainThread(() =>
            {
                Navigator.NotifyNavigation(NavigationCommand.GoNext, this);
            });
        }

        /// <summary>
        /// Same as the other overload for the add-extra path, where the server already returned a
        /// complete entity.
        /// </summary>
        private void DisplayItemSetting(OutputControlEntity oceEntityToSet)
        {
            SelectedItem.ItemToSet = oceEntityToSet;

            Device.BeginInvokeOnMainThread(() =>
            {
                Navigator.NotifyNavigation(NavigationCommand.GoNext, this);
            });
        }

        #region [Following card events]

        /// <summary>
        /// Offers to detach the stored card. Detaching only clears local state, since nothing has
        /// been sent for it before validation.
        /// </summary>
        private void DisplayFollowingCardData()
        {
            string sTitle = $"Carte suiveuse {FollowingCardNumber} associée";
            string sMessage = "Voulez-vous détacher la carte du pointage ?";
            UserDialogs.Instance.Confirm(new ConfirmConfig()
            {
                Title = sTitle,
                Message = sMessage,
                OkText = "Détacher",
                CancelText = "Conserver",
                OnAction = (bool bRemove) =>
                {
                    if (bRemove)
                    {
                        // The number is copied before clearing so the toast can still name the
                        // detached card.
                        string detachedCardNumber = FollowingCardNumber;
                        FollowingCardNumber = string.Empty;
                        IsFollowingCardLinked = false;
                        DisplayInfoToaster($"Carte suiveuse {detachedCardNumber} détachée du pointage");
                    }
                }
            });
        }

        /// <summary>
        /// Associates the stored card with the current sheet and customer. It returns the factory's
        /// success flag together with the server's returned message, or a fallback that includes
        /// the factory error when present.
        /// </summary>
        private async Task<Tuple<bool,string>> LinkFollowingCardToSkimanSheet()
        {
            string errorMsg = string.Empty;
            BookingDetailsMessageFactory factory = new BookingDetailsMessageFactory();
            BookingDetails returnedMess = await Task.Run(() => factory.LinkFollowingCardToSkimanSheet(BookingDetails.SkimanSheetCode, FollowingCardNumber, CustomerCode));

            if (!factory.SendProcessOk)
            {
                if (returnedMess !=null)
                {
                    errorMsg = returnedMess.ReturnedMessage;
                }
                else
                {
                    errorMsg = $"Erreur durant l'association de la carte suiveuse{(!string.IsNullOrEmpty(factory.ErrorMessage) ? ": " + factory.ErrorMessage : "")}";
                }
            }

            return new Tuple<bool, string>(factory.SendProcessOk, errorMsg);
        }

        #endregion [Following card events]

        #region [Event handling]

        /// <summary>
        /// Counts as in progress once any row is linked, which is exactly when a skiman sheet
        /// exists on the server.
        /// </summary>
        protected override bool IsDataModificationInProgress()
        {
            int nbItemLinked = 0;
            if (BookingDetails != null && BookingDetails.BookingItems.Any())
            {
                nbItemLinked = BookingDetails.BookingItems.Count(b => b.IsLinked);
            }

            return nbItemLinked > 0;
        }

        /// <summary>
        /// Confirming deletes the server-side sheet. The user's choice is returned whatever the
        /// deletion result, so navigation proceeds even when deletion failed, after an error toast.
        /// </summary>
        protected override async Task<bool> WarnUserDataModificationInProgressAsync()
        {
            string sTitle = "Une fiche skiman est en cours de création";
            string sMessage = "Les données seront perdues, voulez-vous les supprimer ?";
            string sOkText = "Supprimer";
            string sCancelText = "Annuler";

            bool bUserChoice = await UserDialogs.Instance.ConfirmAsync(sMessage, sTitle, sOkText, sCancelText);

            if(bUserChoice)
            {
                BookingDetailsMessageFactory factory = new BookingDetailsMessageFactory();
                UserDialogs.Instance.ShowLoading("Suppression de la fiche skiman");
                
                // The deletion runs through Task.Factory.StartNew and is awaited before the loader
                // is hidden and SendProcessOk is read.
                await Task.Factory.StartNew(() => factory.DeleteSkimanSheet(BookingDetails.SkimanSheetCode));
                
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
        /// Restores the constructor defaults and clears booking data. CustomerCode is left as is;
        /// InitializeData overwrites it on the next load.
        /// </summary>
        public override void ResetData()
        {
            base.ResetData();

            FollowingCardNumber = string.Empty;
            IsFollowingCardLinked = false;
            Title = "Pointage de réservation";
            ScanModeBtnIcon = "Keyboard.png";
            IsManualInputActivated = false;
            IsScanInputActivated = true;
            SelectedItem = null;
            BookingCode = string.Empty;
            BookingDetails = null;
        }

        #region [Utils]

        /// <summary>
        /// Clears the selection and repaints every row white. It reads BookingItems directly, so
        /// BookingDetails and its collection must be set.
        /// </summary>
        private void UnselectBookingItem()
        {
            SelectedItem = null;

            // Reset all items background color
            foreach (BookingDetailsItem item in BookingDetails.BookingItems)
            {
                item.BackgroundColor = Color.White;
            }
        }

        /// <summary>
        /// Advances by IndexNumber from the current row, skipping linked rows recursively. It wraps
        /// to the first unlinked row from the top once past the last index. Rows are expected to be
        /// numbered 1 to Count.
        /// </summary>
        public void SelectNextBookingItem(bool fromCurrentSelection = false)
        {            
            //Get the current selected item index
            if (fromCurrentSelection && SelectedItem != null)
            {
                SelectedItem.BackgroundColor = Color.White;

                // Example with rows 1 to 3: the current row 2 is just linked and row 3 is linked
                // too. The recursion reaches row 3, computes 4 > 3 and falls back to the first
                // unlinked row, possibly row 1.
                int nextIndexItem = SelectedItem.IndexNumber + 1;

                // Check if item exists
                if (nextIndexItem <= BookingDetails.BookingItems.Count)
                {
                    SelectedItem = BookingDetails.BookingItems.First(b => b.IndexNumber == nextIndexItem);

                    if (SelectedItem.IsLinked)
                    {
                        SelectNextBookingItem(true);
                    }
                    else
                    {
                        SelectedItem.BackgroundColor = SelectedColor;
                    }
                }
                else
                {
                    SelectFirstBookingItemNotLinked();
                }
            }
            else
            {
                SelectFirstBookingItemNotLinked();
            }
        }

        /// <summary>
        /// Picks the first unlinked row in list order. When every row is linked, nothing is
        /// selected, because UnselectBookingItem already cleared SelectedItem.
        /// </summary>
        private void SelectFirstBookingItemNotLinked()
        {
            UnselectBookingItem();

            foreach (BookingDetailsItem item in BookingDetails.BookingItems)
            {
                // Select the first item not linked
                if (!item.IsLinked)
                {
                    SelectedItem = item;

                    item.BackgroundColor = SelectedColor;

                    break;
                }
            }
        }

        #endregion [Utils]

        #region [Delete events]

        /// <summary>
        /// Extra rows are removed entirely; booked rows only lose their link. The wording and
        /// button label follow that difference.
        /// </summary>
        private void AskUserForDelete()
        {
            string sTitle = $"Article lié : {SelectedItem.LinkedItemCode}";
            string sMessage = string.Empty;
            string sBtnValidLabel = string.Empty;

            // Removed extra item from booking
            if (SelectedItem.IsExtra)
            {
                sMessage = "Voulez-vous supprimer l'article de cette réservation ?";
                sBtnValidLabel = "Supprimer";
            }
            // Reset linked item from booking
            else
            {
                sMessage = "Voulez-vous effacer l'article lié à cette ligne ?";
                sBtnValidLabel = "Effacer";
            }

            ConfirmConfig confirmConfig = new ConfirmConfig()
            {
                Title = sTitle,
                Message = sMessage,
                OkText = sBtnValidLabel,
                CancelText = "Annuler",
                OnAction = (bool bDeleteItem) =>
                {
                    if (bDeleteItem)
                    {
                        // The server deletion runs on the thread pool inside the dialog callback.
                        // It reads SelectedItem and the sheet code at the moment it runs.
                        Task.Run(() =>
                        {
                            UserDialogs.Instance.ShowLoading("Suppression de l'article");
                            BookingDetailsMessageFactory factory = new BookingDetailsMessageFactory();
                            BookingDetails returnedMess = factory.DeleteSkimanSheetItem(BookingDetails.SkimanSheetCode, SelectedItem.LinkedItemCode);

                            if (factory.SendProcessOk)
                            {
                                DisplayInfoToaster("Element supprimé");

                                // The list change is posted to the main thread because
                                // BookingItems is bound to the UI.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    DeleteItemDataFromList(SelectedItem);
                                });
                            }
                            else
                            {
                                if (returnedMess != null)
                                {
                                    DisplayErrorToaster($"Erreur durant la suppression de l'élèment (code erreur {returnedMess.ReturnedCode.ToString()})");
                                }
                                else
                                {
                                    DisplayErrorToaster("Erreur durant la suppression de l'élèment");
                                }
                            }

                            // Posted after the removal request, so the deletion above still
                            // receives the row before the selection is cleared.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                SelectedItem = null;
                            });

                            UserDialogs.Instance.HideLoading();
                        });
                    }
                }
            };

            UserDialogs.Instance.Confirm(confirmConfig);
        }

        /// <summary>
        /// Extras leave the collection. Booked rows go back to unlinked: their localisation and
        /// duration text returns to LinkedItemCode, and any pending settings are dropped.
        /// </summary>
        private void DeleteItemDataFromList(BookingDetailsItem item)
        {
            string sConcatDateLoc = string.Empty;

            // Remove extra item form list
            if (item.IsExtra)
            {
                RemoveExtraItemFromList(item);
            }
            // Remove data from booking item
            else
            {
                ParseLocalizationDuration(item, ref sConcatDateLoc);
                item.LinkedItemCode = sConcatDateLoc;
                item.IsLinked = false;
                item.ItemToSet = null;
                item.ItemSettingValue = string.Empty;
            }
        }

        /// <summary>
        /// Returns (entity, success, message). On any failure the entity is null and the message is
        /// the first available of the standard warning, the returned error with its code, the
        /// factory error or a generic text.
        /// </summary>
        private async Task<Tuple<OutputControlEntity, bool, string>> AddExtraItemOnSkimanSheet(string newItemCode, string customerSurname, string sIndexItm = "")
        {
            OutputControlMessageFactory messFact = new OutputControlMessageFactory();
            OutputControlEntity returnedMess = null;
            string sMsg = string.Empty;
            bool bResult = false;

            try
            {
                returnedMess = await Task.Run(() => messFact.AddItemOnSkimanSheet(BookingDetails.SkimanSheetCode, newItemCode, CustomerCode, customerSurname, BookingCode, sIndexItm));

                if (messFact.SendProcessOk)
                {
                    bResult = true;
                }
                else
                {
                    if (returnedMess != null)
                    {
                        if (!string.IsNullOrEmpty(returnedMess.WarningStdMessage))
                        {
                            sMsg = returnedMess.WarningStdMessage;
                        }
                        else if (returnedMess.HasError)
                        {
                            if (!string.IsNullOrEmpty(returnedMess.ReturnedError.Message))
                            {
                                sMsg = $"{returnedMess.ReturnedError.Message}. Code : {returnedMess.ReturnedError.Code}";
                            }
                            else
                            {
                                sMsg = $"Une erreur s'est produite lors de l'ajout d'article à la réservation. Code : {returnedMess.ReturnedError.Code}";
                            }
                        }
                        else
                        {
                            sMsg = "Une erreur s'est produite lors de l'ajout d'article à la réservation";
                        }
                        // The entity is dropped after its message is read, so callers never see a
                        // partial result when Item2 is false.
                        returnedMess = null;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(messFact.ErrorMessage))
                        {
                            sMsg = messFact.ErrorMessage;
                        }
                        else
                        {
                            sMsg = "Une erreur s'est produite lors de l'ajout d'article à la réservation";
                        }
                    }
                    
                }
            }
            catch (Exception)
            {
                sMsg = "Une erreur s'est produite lors de l'ajout d'article à la réservation";
            }            

            return new Tuple<OutputControlEntity, bool, string>(returnedMess, bResult, sMsg);
        }

        private void RemoveExtraItemFromList(BookingDetailsItem itemToDelete)
        {
            BookingDetails.BookingItems.Remove(itemToDelete);
        }

        /// <summary>
        /// Validates the sheet for the current booking, passing the flag computed in ValidationCmd.
        /// It returns the factory's success flag and error text as they are.
        /// </summary>
        private async Task<Tuple<bool, string>> ValidSkimanSheet(bool OutputSkimanSheet = false)
        {
            BookingDetailsMessageFactory factory = new BookingDetailsMessageFactory();
            await Task.Run(() => factory.ValidSkimanSheet(BookingCode, BookingDetails.SkimanSheetCode, OutputSkimanSheet));

            return new Tuple<bool, string>(factory.SendProcessOk, factory.ErrorMessage);
        }

        /// <summary>
        /// Returns the error code when the entity reports an error that has a code, or the returned
        /// code when it converts to a positive integer. Otherwise it returns 0. For example, a
        /// returned code of "3" gives 3 with the message "Succés !". An error code of "-5" gives
        /// -5, which makes the caller reject the article.
        /// </summary>
        private int ChekMessageConformity(OutputControlEntity blMessToCheck, out string sMess)
        {
            int iErrCode = 0;
            sMess = string.Empty;

            if (blMessToCheck != null)
            {
                if (blMessToCheck.HasError && blMessToCheck.ReturnedError.HasErrorCode)
                {
                    if (blMessToCheck.ReturnedError.HasErrorMessage)
                    {
                        sMess = $"{blMessToCheck.ReturnedError.Message}. Code Erreur : {blMessToCheck.ReturnedError.Code}";
                    }
                    else
                    {
                        sMess = $"Erreur retourné par Ellevik. Code Erreur : {blMessToCheck.ReturnedError.Code}";
                    }
                    // Convert.ToInt32 throws on text that is not an integer; nothing here catches
                    // that.
                    iErrCode = Convert.ToInt32(blMessToCheck.ReturnedError.Code);
                }
                else if (Convert.ToInt32(blMessToCheck.ReturnedCode) > 0)
                {
                    sMess = "Succés !";
                    iErrCode = Convert.ToInt32(blMessToCheck.ReturnedCode);
                }
            }
            return iErrCode;
        }



        #endregion [Delete events]

        #endregion [Event handling]
    }
}
