/*
 * Drives a screen where booking item barcodes are scanned and then paired with location barcodes.
 * Codes from the hardware scanner, the camera or manual entry all go through InputComittedCmd.
 * That command checks the code with BarcodeHelper, sends the request through a
 * BookingLocationMessageFactory on a worker task, and updates BookLocModelCollection. The
 * collection keeps a header row at index 0, and item rows are inserted at index 1. blmSelectedItm
 * tracks the highlighted row and moves to the next row after each successful location pairing.
 * BookLocModelCollection is only created in ResetData, so the commands depend on ResetData having
 * run first.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Threading.Tasks;

using Xamarin.Forms;
using System.Windows.Input;
using Acr.UserDialogs;

using ZenraDor.Controllers;
using ZenraDor.Entities.BookingLocation;
using ZenraDor.Entities.BookingLocation.Entity;
using ZenraDor.Entities.Common;
using ZenraDor.Helpers;
using ZenraDor.Platform.Common.MessageFactory;
using ZenraDor.Platform.Common.Connection;

namespace ZenraDor.ViewModels
{
    /// <summary>
    /// Class viewmodel de BookingLocation view
    /// </summary>
    /// <remarks>
    /// Attribut <seealso cref="BaseViewModel.ResetData()"/>
    /// </remarks>
    public class BookingLocationViewModel : ConnectedMenuViewModel
    {
        #region Fields
        /// <summary>
        /// Holds the icon file name for the mode button. OnScanModeChanged sets it to the mode the
        /// user would switch to: "Barcode.png" while typing and "Keyboard.png" while scanning.
        /// </summary>
        private string scanModeBtnIcon;
        /// <summary>
        /// These two flags are always set to opposite values, by OnScanModeChanged and by
        /// ResetData.
        /// </summary>
        private bool isManualInputActivated;
        private bool isScanInputActivated;

        /// <summary>
        /// Holds the text of the manual entry field; it is cleared each time manual mode is
        /// switched on.
        /// </summary>
        private string inputItemBookingCode;

        private ObservableCollection<BookingLocationModel> bookLocModelCollection;
        /// <summary>
        /// The row that a location barcode will be applied to. SelectItm keeps it in step with the
        /// row colours.
        /// </summary>
        private BookingLocationModel blmSelectedItm;
        /// <summary>
        /// SelectItm swaps rows between these two colours, so at most one row is highlighted at a
        /// time.
        /// </summary>
        readonly Color cSelectedItmColor = Color.FromHex("99FFBB");
        readonly Color cUnselectedItmColor = Color.White;
        #endregion

        #region Constructor
        public BookingLocationViewModel(INavigationMediator navigationManager) : base(navigationManager) { }
        public BookingLocationViewModel(INavigationMediator navigationManager, IConnectionService connService) : base(navigationManager, connService) { }
        #endregion

        #region Properties
        [DataMember]
        public string ScanModeBtnIcon
        {
            get { return scanModeBtnIcon; }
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
            get { return isManualInputActivated; }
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
            get { return isScanInputActivated; }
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
        public string InputItemBookingCode
        {
            get { return inputItemBookingCode; }
            set
            {
                if(inputItemBookingCode != value)
                {
                    inputItemBookingCode = value;
                    OnPropertyChanged(nameof(InputItemBookingCode));
                }
            }
        }

        /// <summary>
        /// The setter compares references. Because ResetData clears the existing instance rather
        /// than replacing it, views already bound to it keep working.
        /// </summary>
        [DataMember]
        public ObservableCollection<BookingLocationModel> BookLocModelCollection
        {
            get { return bookLocModelCollection; }
            set
            {
                if (bookLocModelCollection != value)
                {
                    bookLocModelCollection = value;
                    OnPropertyChanged("BookLocModelCollection");
                }
            }
        }
        #endregion

        #region Property View Depedent
        public Entry ManualInputEntry { get; internal set; }
        #endregion

        #region ICommands
        public ICommand InputComittedCmd { get; set; }
        public ICommand ManualInputComittedCmd { get; set; }
        public ICommand ChangeScanModeCmd { get; set; }
        public ICommand BookingLocationLineSelected { get; set; }
        public ICommand StartCameraCmd { get; set; }
        #endregion

        #region Methods
        protected override void BindCommands()
        {
            base.BindCommands();

            // Tapping the title switches modes. The can-execute check passes only while scan input
            // is active, so the title can only switch into manual mode.
            TitleTapedCommand = new Command(
                () =>
                {
                    OnScanModeChanged();
                },
                () => { return IsScanInputActivated; });

            ChangeScanModeCmd = new Command(() => { OnScanModeChanged(); });

            // Reads the InputComittedCmd property when it runs rather than when it is bound, so
            // assigning InputComittedCmd afterwards is fine.
            ManualInputComittedCmd = new Command<string>((sCode) =>
            {
                if (InputComittedCmd.CanExecute(sCode))
                    InputComittedCmd.Execute(sCode);
            });
            // Handles every committed barcode. It settles on one result and one message, then
            // shows a single toaster at the end.
            InputComittedCmd = new Command<string>(async (sBarecode) =>
            {
                // After a typed entry is committed, the screen goes back to scan mode before the
                // code is processed.
                if (IsManualInputActivated)
                    OnScanModeChanged();

                int iResIndex = -1;
                bool bResult = false;
                string sMess = string.Empty;
                if (sBarecode != null)
                {
                    // The helper takes the code by ref, so the lookup and request below use
                    // whatever value it leaves in sBarecode.
                    if (BarcodeHelper.IsCodeEAN13Booking(ref sBarecode))
                    {
                        UserDialogs.Instance.ShowLoading("Chargement ...");
                        // A code that is already listed is not sent again. For example, a code
                        // found at index 3 is moved to index 1 and selected instead.
                        iResIndex = IndexOfItmInList(sBarecode);
                        if (iResIndex < 0)
                        {
                            // The entity is built locally, and a row is added only if the request
                            // succeeds, so rejected codes leave no row behind.
                            BookingLocationEntity bleNewBookLocEntity = new BookingLocationEntity();
                            bleNewBookLocEntity.ItmBooking.Code = sBarecode;

                            (bResult, sMess) = await ItmBookingCodeComitted(bleNewBookLocEntity);
                            if (bResult)
                            {
                                AddItmInLst(bleNewBookLocEntity);
                            }
                        }
                        else
                        {
                            MoveItmFirst(iResIndex);
                            (bResult, sMess) = (true, "Code barre déjà connu");
                        }
                        UserDialogs.Instance.HideLoading();
                    }
                    else if (BarcodeHelper.IsCodeEAN13Location(ref sBarecode))
                    {
                        // A location barcode needs a selected item row to attach to; without one,
                        // only an error is shown.
                        if (blmSelectedItm != null)
                        {
                            UserDialogs.Instance.ShowLoading("Association en cours ...");
                            // The location code is written onto the entity before the request is
                            // sent, and it stays there even if the request fails.
                            blmSelectedItm.BlEntity.Location.Code = sBarecode;
                            (bResult, sMess) = await LocationCodeComitted(blmSelectedItm.BlEntity);
                            if (bResult)
                            {
                                // IsLinked is set only after a success. A later location scan for
                                // the same row then goes through UpdateAssociation instead of
                                // AssociateLocation.
                                blmSelectedItm.BlEntity.IsLinked = true;
                                blmSelectedItm.LocationName = "@" + blmSelectedItm.BlEntity.Location.Label;
                                // Moves the selection one row down. Because new items are inserted
                                // at index 1, that row is the next older item, so its location can
                                // be scanned straight away.
                                SelectNextItm();
                            }
                            // The loading dialog is hidden inside this branch because it is only
                            // shown here.
                            UserDialogs.Instance.HideLoading();
                        }
                        else
                            (bResult, sMess) = (false, "Veuillez séléctionner un article de résa avant la localisation");
                    }
                    else
                        (bResult, sMess) = (false, "Le code barre fournit ne correspond ni à un code article résa ni à un code de localisation");
                }
                else
                    (bResult, sMess) = (false, "Aucun code barre n'a été fournit !");

                if (bResult)
                    DisplayInfoToaster(sMess);
                else
                    DisplayErrorToaster(sMess);
            });

            BookingLocationLineSelected = new Command<object>
            (
                (oItmSelected) =>
                {
                    // If the argument is not a model, the cast gives null and SelectItm does
                    // nothing with it.
                    BookingLocationModel blmSelected = oItmSelected as BookingLocationModel;
                    SelectItm(blmSelected);
                    blmSelectedItm = blmSelected;
                },
                (oItmSelected) =>
                {
                    // Refuses the header row and any argument that is not a BookingLocationModel.
                    BookingLocationModel blmSelected = oItmSelected as BookingLocationModel;
                    if (blmSelected != null && !blmSelected.IsHeader)
                        return true;
                    return false;
                }
            );

            // Passes this view model along with the request to open the camera popup.
            StartCameraCmd = new Command(() => { Navigator.NotifyNavigation(NavigationCommand.PopupCameraPage, this); });
        }
        /// <inheritdoc/>
        public override void ResetData()
        {
            // The base reset runs first; the list below is then rebuilt from scratch.
            base.ResetData();
            BookingLocationModel header = null;

            Title = "Article -> Localisation";

            ScanModeBtnIcon = "Keyboard.png";
            IsManualInputActivated = false;
            IsScanInputActivated = true;

            if (BookLocModelCollection != null)
            {
                BookLocModelCollection.Clear();
            }
            else
                BookLocModelCollection = new ObservableCollection<BookingLocationModel>();
            // The selection is cleared because the rows it could point to have just been removed.
            blmSelectedItm = null;

            // The header row always sits at index 0. MoveItmFirst and the AddItmInLst overloads
            // rely on this and insert or move items to index 1.
            header = new BookingLocationModel();
            header.IsVisible = true;
            header.BackgroundColor = Color.LightGray;
            header.IsHeader = true;
            header.ItmBookingName = "Code résa article";
            header.LocationName = "Localisation";
            BookLocModelCollection.Add(header);

        }

        /// <summary>
        /// Asks for the booking item on a thread-pool task so the UI thread stays free. On success
        /// it copies the category, size and IndexLogTable onto the caller's entity, which is then
        /// added to the list. It returns a success flag and the message to show.
        /// </summary>
        private async Task<(bool bResult, string sMessReturned)> ItmBookingCodeComitted(BookingLocationEntity bleItm)
        {
            //Default value
            bool bResult = false;
            string sMess = string.Empty;

            //Create MessageFactory for BookingLocation
            BookingLocationMessageFactory messFact = new BookingLocationMessageFactory();

            //Send Message And Wait for result
            BookingLocationGetMessage receivedMessage = await Task.Run(() =>
            {
                return messFact.BeginAssociation(bleItm);
            });

            //Check if has finished without error
            if (messFact.SendProcessOk)
            {
                if (ChekMessageConformity(receivedMessage, out sMess))
                {
                    //Check the results
                    bleItm.ItmBooking.Category = receivedMessage.BookLocEntity.ItmBooking.Category;
                    bleItm.ItmBooking.Size = receivedMessage.BookLocEntity.ItmBooking.Size;
                    bleItm.IndexLogTable = receivedMessage.BookLocEntity.IndexLogTable;
                    bResult = true;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(messFact.ErrorMessage))
                    sMess = messFact.ErrorMessage;
                else
                    sMess = "Erreur durant processus envoie/reception pour demander à Ellevik si il connait cet article de résa";
            }


            return (bResult, sMess);
        }
        /// <summary>
        /// Chooses AssociateLocation for a row that is not linked yet and UpdateAssociation for a
        /// row that is. On success it copies the returned location label onto the entity.
        /// </summary>
        private async Task<(bool bResult, string sMessReturned)> LocationCodeComitted(BookingLocationEntity bleItm)
        {
            //Default value
            bool bResult = false;
            string sMess = string.Empty;

            //Create MessageFactory for BookingLocation
            BookingLocationMessageFactory messFact = new BookingLocationMessageFactory();

            //Send Message And Wait for result
            BookingLocationGetMessage receivedMessage;
            if (!bleItm.IsLinked)
            {
                receivedMessage = await Task.Run(() =>
                {
                    return messFact.AssociateLocation(bleItm);
                });
            }
            else //IsLinked
            {
                receivedMessage = await Task.Run(() =>
                {
                    return messFact.UpdateAssociation(bleItm);
                });
            }

            //Check if has finished without error
            if (messFact.SendProcessOk)
            {
                if (ChekMessageConformity(receivedMessage, out sMess))
                {
                    //Check the results
                    bleItm.Location.Label = receivedMessage.BookLocEntity.Location.Label;
                    // IndexLogTable is refreshed only on the update path; a first pairing keeps
                    // the value set by ItmBookingCodeComitted.
                    if(bleItm.IsLinked)
                        bleItm.IndexLogTable = receivedMessage.BookLocEntity.IndexLogTable;
                    bResult = true;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(messFact.ErrorMessage))
                    sMess = messFact.ErrorMessage;
                else
                    sMess = "Erreur durant processus envoie/reception de demande à ellevik de faire l'association";
            }


            return (bResult, sMess);
        }

        /// <summary>
        /// Fonction qui permet de sélectionner la ligne fournit 
        /// </summary>
        /// <param name="blmItmToSelect"></param>
        private void SelectItm(BookingLocationModel blmItmToSelect)
        {
            if (blmItmToSelect != null)
            {
                if (blmSelectedItm != null)
                {
                    blmSelectedItm.BackgroundColor = cUnselectedItmColor;
                }

                blmItmToSelect.BackgroundColor = cSelectedItmColor;
                blmSelectedItm = blmItmToSelect;
            }
        }
        /// <summary>
        /// Selects the next row if one exists. For example, with a header and three items (Count
        /// 4), a selection at index 2 moves to 3, while a selection at index 3 stays put.
        /// </summary>
        private void SelectNextItm()
        {
            int iIndex = -1;
            if (blmSelectedItm != null)
            {
                iIndex = BookLocModelCollection.IndexOf(blmSelectedItm);
                if (iIndex >= 0 && BookLocModelCollection.Count - 1 > iIndex)
                {
                    SelectItm(BookLocModelCollection[++iIndex]);
                }
            }
        }

        /// <summary>
        /// Selects the new row before inserting it just below the header.
        /// </summary>
        private void AddItmInLst(string sBookingCode)
        {
            BookingLocationModel bkItmlm = new BookingLocationModel();
            bkItmlm.BlEntity.ItmBooking.Code = sBookingCode;

            SelectItm(bkItmlm);
            BookLocModelCollection.Insert(1, bkItmlm);
        }
        /// <summary>
        /// Wraps the entity in a model and passes it to the model overload; a null entity only
        /// shows an error toaster.
        /// </summary>
        private void AddItmInLst(BookingLocationEntity bleItmToAdd)
        {
            if (bleItmToAdd != null)
            {
                BookingLocationModel bkItmlm = new BookingLocationModel(bleItmToAdd);

                AddItmInLst(bkItmlm);
            }
            else
                DisplayErrorToaster("Impossible d'ajouter l'élément à la liste car l'entity est null");

        }
        /// <summary>
        /// Inserting at index 1 puts the newest item directly under the header, and that item is
        /// also selected.
        /// </summary>
        private void AddItmInLst(BookingLocationModel blmItmToAdd)
        {
            if (blmItmToAdd != null)
            {
                SelectItm(blmItmToAdd);
                BookLocModelCollection.Insert(1, blmItmToAdd);
            }
            else
                DisplayErrorToaster("Impossible d'ajouter l'élément à la liste car le model est null");

        }

        /// <summary>
        /// Writes the location label onto the selected row, with the same "@" prefix used after a
        /// pairing. Nothing happens if no row is selected.
        /// </summary>
        private void UpdateItmInLst(LocationEntity leLocation)
        {
            if (blmSelectedItm != null)
            {
                blmSelectedItm.BlEntity.Location.Label = leLocation.Label;
                blmSelectedItm.LocationName = "@" + leLocation.Label;
            }
        }

        /// <summary>
        /// Uses the collection's IndexOf and returns false for a null argument.
        /// </summary>
        private bool IsItmInLst(BookingLocationModel blmItmToFind)
        {
            int iIndex = -1;
            if (blmItmToFind != null)
            {
                iIndex = BookLocModelCollection.IndexOf(blmItmToFind);
            }
            return iIndex >= 0;
        }
        /// <summary>
        /// Searches the rows in order, header included, and returns the index of the first row
        /// whose booking code matches, or -1 if none does.
        /// </summary>
        private int IndexOfItmInList(string sCodeBarre)
        {
            int iIndex = -1;
            foreach (var blmR in BookLocModelCollection)
            {
                if (blmR.BlEntity.ItmBooking.Code == sCodeBarre)
                {
                    iIndex = BookLocModelCollection.IndexOf(blmR);
                    break;
                }
            }
            return iIndex;
        }

        /// <summary>
        /// Moves the row to index 1, not 0, because index 0 is the header. For example, Move(4, 1)
        /// shifts the rows at 1 to 3 down by one.
        /// </summary>
        private void MoveItmFirst(int iIndex)
        {
            if (BookLocModelCollection.Count > iIndex)
            {
                BookLocModelCollection.Move(iIndex, 1);
                SelectItm(BookLocModelCollection[1]); // 0 is the header
            }
            else
                DisplayErrorToaster("Index fournit au-dessus du max de la liste");
        }

        /// <summary>
        /// Barcodes from the hardware scanner go through the same command as manual and camera
        /// input.
        /// </summary>
        protected override void OnReadScan(string readString)
        {
            InputComittedCmd.Execute(readString);
        }
        public override void OnReadCamera(string readString)
        {
            InputComittedCmd.Execute(readString);
            
        }

        /// <summary>
        /// Méthode qui est appelé pour changer de mode de scan
        /// </summary>
        private void OnScanModeChanged()
        {
            // The flags and icon are set from the new value of IsManualInputActivated, so each
            // call flips every one of them.
            IsManualInputActivated = !IsManualInputActivated;


            if (IsManualInputActivated)
            {
                InputItemBookingCode = string.Empty;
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
        /// Returns false with an empty message for a null reply. Returns false with the error text
        /// and code when ReturnedError has a code. Otherwise returns true; for example, an empty
        /// Message with ResultCode 0 gives "Succés ! Code : 0".
        /// </summary>
        bool ChekMessageConformity(BookingLocationGetMessage blMessToCheck, out string sMess)
        {
            bool bResult = false;
            sMess = string.Empty;

            if (blMessToCheck != null)
            {
                if (blMessToCheck.ReturnedError != null && blMessToCheck.ReturnedError.HasErrorCode)
                {
                    if (blMessToCheck.ReturnedError.HasErrorMessage)
                        sMess = blMessToCheck.ReturnedError.Message + ". Code Erreur : " + blMessToCheck.ReturnedError.Code;
                    else
                        sMess = "Erreur retourné par Ellevik. Code Erreur : " + blMessToCheck.ReturnedError.Code;
                }
                else
                {
                    if (string.IsNullOrEmpty(blMessToCheck.Message))
                        sMess = string.Format("Succés ! Code : {0}", blMessToCheck.ResultCode);
                    else
                        sMess = string.Format("{0}. Code : {1}", blMessToCheck.Message, blMessToCheck.ResultCode);

                    bResult = true;
                }
            }
            //else Already initialized to defaut value

            return bResult;
        }
        #endregion
    }
}
