/*
 * Runs a waiting-line screen that either checks customers into the queue or removes them,
 * depending on Mode. A code arrives from the hardware scanner (OnReadScan), the camera page
 * (OnReadCamera) or manual entry, is stored in ItemCode and goes through WaitingLineCmd, which
 * starts Checkin or KickOut on a background task. Those methods normalise the code, send it
 * through a WaitingLineMessageFactory, show a toast and marshal list and field updates back to the
 * UI thread. UsersInLine holds a grey header row followed by processed customers, newest first,
 * and is replaced with a new list on each change so the setter fires. ResetData restores icons,
 * input mode, titles and a header-only list.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Windows.Input;
using System.Linq;
using System.Text.RegularExpressions;

using Acr.UserDialogs;
using Xamarin.Forms;
using ZenraDor.Entities.WaitingLine;
using ZenraDor.Controllers;
using ZenraDor.Platform.Common.MessageFactory;

using ZenraDor.Entities.Common;
using ZenraDor.Platform.Common.Connection;
using System.Threading.Tasks;
using ZenraDor.Helpers;

namespace ZenraDor.ViewModels
{
    public class WaitingLineViewModel : ConnectedMenuViewModel
    {
        #region Privates members
        /// <summary>
        /// Always starts with a header row built by GetHeader; customer rows follow it.
        /// </summary>
        private List<WaitingLineEntity> usersInLine;
        /// <summary>
        /// Selects both the request sent (entry or exit) and the labels in Title and the header
        /// row.
        /// </summary>
        private WaitingLineMode mode;

        private string cameraBtnIcon;
        private string scanModeBtnIcon;
        /// <summary>
        /// Exactly one of manual and scan input is active: OnScanModeChanged and ResetData set
        /// these two flags as opposites.
        /// </summary>
        private bool isManualInputActivated;
        private bool isScanInputActivated;
        private string itemCode;
        private string subTitle;
        #endregion

        #region Publics Members
        /// <summary>
        /// The setter compares references, so only assigning a different list instance notifies the
        /// view; changing items inside the current list does not.
        /// </summary>
        [DataMember]
        public List<WaitingLineEntity> UsersInLine
        {
            get{ return usersInLine;}
            set
            {
                if ( usersInLine != value)
                {
                    usersInLine = value;
                    OnPropertyChanged("UsersInLine");
                }
            }
        }

        /// <summary>
        /// Changing the mode notifies bindings but does not rebuild Title or the header row by
        /// itself.
        /// </summary>
        [DataMember]
        public WaitingLineMode Mode
        {
            get{ return mode;}
            set
            {
                if ( mode != value)
                {
                    mode = value;
                    OnPropertyChanged("Mode");
                }
            }
        }


        [DataMember]
        public string CameraBtnIcon
        {
            get{ return cameraBtnIcon;}
            set
            {
                if ( cameraBtnIcon != value)
                {
                    cameraBtnIcon = value;
                    OnPropertyChanged("CameraBtnIcon");
                }
            }
        }

        [DataMember]
        public string ScanModeBtnIcon
        {
            get{ return scanModeBtnIcon;}
            set
            {
                if ( scanModeBtnIcon != value)
                {
                    scanModeBtnIcon = value;
                    OnPropertyChanged("ScanModeBtnIcon");
                }
            }
        }


        [DataMember]
        public bool IsManualInputActivated
        {
            get{ return isManualInputActivated;}
            set
            {
                if ( isManualInputActivated != value)
                {
                    isManualInputActivated = value;
                    OnPropertyChanged("IsManualInputActivated");
                }
            }
        }

        [DataMember]
        public bool IsScanInputActivated
        {
            get{ return isScanInputActivated;}
            set
            {
                if ( isScanInputActivated != value)
                {
                    isScanInputActivated = value;
                    OnPropertyChanged("IsScanInputActivated");
                }
            }
        }


        [DataMember]
        public string ItemCode
        {
            get{ return itemCode;}
            set
            {
                if ( itemCode != value)
                {
                    itemCode = value;
                    OnPropertyChanged("ItemCode");
                }
            }
        }

        [DataMember]
        public string SubTitle
        {
            get{ return subTitle;}
            set
            {
                if ( subTitle != value)
                {
                    subTitle = value;
                    OnPropertyChanged("SubTitle");
                }
            }
        }

        #endregion

        #region Commands
        public ICommand ChangeScanModeCmd { get; set; }
        public ICommand WaitingLineCmd { get; set; }
        public ICommand CameraActivationCmd { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Both constructors run ResetData right away, so icons, input flags, titles and the
        /// header-only list are in place before the view binds.
        /// </summary>
        public WaitingLineViewModel(INavigationMediator navigationItem):
            base (navigationItem)
        {
            this.ResetData();
        }

        public WaitingLineViewModel(INavigationMediator navigationItem, IConnectionService connService):
            base (navigationItem, connService)
        {
            this.ResetData();
        }

        #endregion

        #region Interfaces implementation
        protected override void BindCommands()
        {
            base.BindCommands();

            // The keyboard/barcode button and the title tap both toggle between manual and scan
            // input through OnScanModeChanged.
            ChangeScanModeCmd = new Command(
                () => OnScanModeChanged());

            CameraActivationCmd = new Command(
                () => ActiveCamera());

            // Shared submit path for scanner, camera and manual input; it reads ItemCode and Mode
            // at the moment it runs.
            WaitingLineCmd = new Command(
                () =>{
                    // Submitting while in manual mode switches back to scan mode; that branch of
                    // OnScanModeChanged leaves ItemCode untouched, so the typed code is still
                    // sent.
                    if(this.IsManualInputActivated == true)
                    {
                        //desactivate the input field
                        this.OnScanModeChanged();
                    }
                    // The code is copied before the task starts because Checkin and KickOut later
                    // clear ItemCode on the UI thread; the copy keeps the value that was
                    // submitted.
                    string sItemCode = this.ItemCode;
                    // The network call runs on a task so the command returns at once; any other
                    // Mode value sends nothing.
                    switch(this.Mode)
                    {
                        case WaitingLineMode.In:
                            Task.Factory.StartNew(() => Checkin(sItemCode));
                            break;
                        case WaitingLineMode.Out:
                            Task.Factory.StartNew(() => KickOut(sItemCode));
                            break;
                        default:
                            break;
                    }
                });


            // Tapping the title can run only while scan input is active, and then it turns manual
            // input on.
            TitleTapedCommand = new Command(
                ()=> OnScanModeChanged(),
                ()=> {return this.IsScanInputActivated;}
            );
        }
        #endregion

        #region Privates
        private void InitializeTitles()
        {
            this.SubTitle = "Scanner une réservation";

            // Only In and Out set Title; for any other Mode the previous Title is left as it was.
            switch(this.Mode)
            {
                case WaitingLineMode.In:
                    this.Title = "File d'attente : ENTREE";
                    break;
                case WaitingLineMode.Out:
                    this.Title = "File d'attente : SORTIE";
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Inherited & Overrides Members
        /// <summary>
        /// Order matters: the base reset runs first, then the flags put the screen in scan mode,
        /// then titles and a fresh header are built from the current Mode.
        /// </summary>
        public   override void ResetData()
        {
            base.ResetData();

            this.CameraBtnIcon = "camera_32px.png";
            this.ScanModeBtnIcon = "Keyboard.png";
            this.IsManualInputActivated = false;
            this.IsScanInputActivated = true;

            InitializeTitles();

            // Rebuilt last so the header's duration label matches the Mode that titles were just
            // computed from.
            this.InitUserList();
        }
        #endregion
        #region Publics methods

        /// <summary>
        /// Empties any existing list, then assigns a new list containing only the header, so the
        /// setter sees a new reference and notifies the view.
        /// </summary>
        private void InitUserList()
        {
            if(this.UsersInLine != null)
            {
                this.UsersInLine.Clear();
            }

            List<WaitingLineEntity> newList = new List<WaitingLineEntity>();

            newList.Add(GetHeader());

            UsersInLine = newList;
        }

        /// <summary>
        /// Only Mode is changed; Title and the header label follow the new mode once ResetData runs
        /// again.
        /// </summary>
        internal void UpdateMode(WaitingLineMode newMode)
        {
            this.Mode = newMode;
        }

        #endregion

        /// <summary>
        /// A hardware scan goes through the same command as a manual submit, so mode checks and the
        /// background send apply equally.
        /// </summary>
        protected override void OnReadScan(string readString)
        {
            this.ItemCode = readString;
            this.WaitingLineCmd.Execute(null);
        }


        #region Command implementation
        /// <summary>
        /// Flips the input mode; entering manual mode empties ItemCode and shows the barcode icon,
        /// going back to scan mode shows the keyboard icon and keeps ItemCode.
        /// </summary>
        private void OnScanModeChanged()
        {
            this.IsManualInputActivated = !this.IsManualInputActivated;

            if(this.IsManualInputActivated == true)
            {
                this.ItemCode = string.Empty;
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
        /// Camera results are treated exactly like scanner reads: they fill ItemCode and trigger
        /// WaitingLineCmd.
        /// </summary>
        public override void OnReadCamera(string readString)
        {
            this.ItemCode = readString;
            this.WaitingLineCmd.Execute(null);
        }


        /// <summary>
        /// Runs off the UI thread; a loading dialog is shown for the whole request and hidden at
        /// the end on every path through the method.
        /// </summary>
        private void KickOut(string sItemCode)
        {
            // Preparing and sending MSG
            UserDialogs.Instance.ShowLoading("Sortie en cours...");

            // The scanned text is normalised first, so an EAN-13 booking barcode and a plain typed
            // number reach the factory in the same form.
            string userCode = FormatScannedInput(sItemCode);
            WaitingLineMessageFactory lineWaitingFact = new WaitingLineMessageFactory();

            WaitingLineEntity returnedItem = lineWaitingFact.RemoveUserInLine(userCode);

            // SendProcessOk tells whether the exchange itself succeeded; a server-side refusal
            // still counts as sent and arrives in returnedItem.ReturnedError.
            if(lineWaitingFact.SendProcessOk == true)
            {
                if(returnedItem.ReturnedError != null)
                {
                    BaseViewModel.DisplayErrorToaster(returnedItem.ReturnedError.Message);
                }
                else
                {
                    // The row is stamped with the current time, matching the "Heure sortie" header
                    // used in exit mode, and inserted on the UI thread because UsersInLine is
                    // bound to the view.
                    Device.BeginInvokeOnMainThread(()=>
                    {
                        returnedItem.WaitingDuration = DateTime.Now.ToString("HH:mm:ss");
                        this.AddUserItemInList(returnedItem);
                    });

                    BaseViewModel.DisplayInfoToaster("N°" +  returnedItem.UserShortNumber + " ("+ returnedItem.Name+ " " + returnedItem.Surname +") sortie de la file");
                }

                // The input field is cleared whenever the message was sent, whether or not the
                // server accepted the exit; after a failed send the code stays for another try.
                Device.BeginInvokeOnMainThread(()=>
                {
                    this.ItemCode = string.Empty;
                });
            }
            else
            {
                // The factory's ErrorMessage is appended after a colon only when it is not empty;
                // for example an empty message gives just "Erreur durant la sortie de la file
                // d'attente".
                BaseViewModel.DisplayErrorToaster("Erreur durant la sortie de la file d'attente" + (string.IsNullOrEmpty(lineWaitingFact.ErrorMessage) == true ? "" : ": " + lineWaitingFact.ErrorMessage), ErrorToaster.LENGTH_SHORT);
            }

            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Entry-mode counterpart of KickOut with the same loading, send, toast and clearing steps,
        /// but it keeps the server-supplied WaitingDuration.
        /// </summary>
        private void Checkin(string sItemCode)
        {
            // Preparing and sending MSG
            UserDialogs.Instance.ShowLoading("Ajout en cours...");

            string userCode = FormatScannedInput(sItemCode);
            WaitingLineMessageFactory lineWaitingFact = new WaitingLineMessageFactory();

            WaitingLineEntity returnedItem = lineWaitingFact.AddUserInLine(userCode);

            if(lineWaitingFact.SendProcessOk == true)
            {
                if(returnedItem.ReturnedError != null)
                {
                    // Error code "-2" is handled as a warning: the returned row is still added,
                    // coloured orange because ReturnedError is set, and a warning toast is shown
                    // instead of an error.
                    if(returnedItem.ReturnedError.Code =="-2")
                    {
                        Device.BeginInvokeOnMainThread(()=>
                        {
                            this.AddUserItemInList(returnedItem);
                        });

                        BaseViewModel.DisplayWarningToaster(returnedItem.ReturnedError.Message);
                    }
					else
					{
                       BaseViewModel.DisplayErrorToaster(returnedItem.ReturnedError.Message);
					}


                }
                else
                {
                    Device.BeginInvokeOnMainThread(()=>
                    {
                        this.AddUserItemInList(returnedItem);
                    });

                    BaseViewModel.DisplayInfoToaster("N°" +  returnedItem.UserShortNumber + " ("+ returnedItem.Name+ " " + returnedItem.Surname +") ajouté en file");
                }

                // As in KickOut, ItemCode is emptied after any completed send, including when the
                // server answered with an error.
                Device.BeginInvokeOnMainThread(()=>
                {
                    this.ItemCode = string.Empty;
                });

            }
            else
            {
                BaseViewModel.DisplayErrorToaster("Erreur durant l'ajout en file d'attente" + (string.IsNullOrEmpty(lineWaitingFact.ErrorMessage) == true ? "" : ": " + lineWaitingFact.ErrorMessage), ErrorToaster.LENGTH_SHORT);
            }

            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Turns a read into the user code the factory expects; input that does not match the
        /// booking pattern is passed through, only trimmed of surrounding whitespace.
        /// </summary>
        private string FormatScannedInput(string readingCode)
        {
            string tmpUserCode;
            Regex ean13 = new Regex(RegexHelper.Ean13BookingPatern);
            if(ean13.IsMatch(readingCode))
            {
                // Drops the last character and the first three, then leading zeros; for example,
                // if "2000001234567" matched, this gives "200000123456", then "000123456", then
                // "123456".
                tmpUserCode = readingCode.Remove(readingCode.Length-1,1).Remove(0,3);
                tmpUserCode = tmpUserCode.TrimStart('0');
            }
            else
            {
                tmpUserCode = readingCode;
            }

            return tmpUserCode.Trim();
        }

        /// <summary>
        /// Must run on the UI thread, as both callers ensure; it rebuilds the list so the newest
        /// row sits just under the header.
        /// </summary>
        private void AddUserItemInList(WaitingLineEntity newUser)
        {
            // A duration text of exactly "moins d'une minute" is shortened to "< 1min"; any other
            // text is kept unchanged.
            if(string.Compare(newUser.WaitingDuration,"moins d'une minute")==0)
            {
                newUser.WaitingDuration = "< 1min";
            }

            // Orange marks a row that came back with an error (the "-2" warning case), light green
            // a clean result; older rows are reset to white so only the latest is highlighted.
            newUser.BackgroundColor = newUser.ReturnedError != null ? Color.FromHex("FFB84D") :  Color.FromHex("80FF80");

            foreach (WaitingLineEntity item in this.UsersInLine)
            {
                item.BackgroundColor = Color.White;
            }
            List<WaitingLineEntity> newList = new List<WaitingLineEntity>();

            newList.Add(GetHeader());
            newList.Add(newUser);
            // Old header rows are filtered out so the list keeps a single header built for the
            // current Mode.
            newList.AddRange(UsersInLine.Where(r => r.IsHeader == false));

            UsersInLine.Clear();
            // A new list instance is assigned so the reference check in the UsersInLine setter
            // raises PropertyChanged; newList was filled before the Clear, so its rows are
            // unaffected.
            UsersInLine  = new List<WaitingLineEntity>(newList);
        }

        /// <summary>
        /// Builds the grey column-title row, flagged IsHeader so AddUserItemInList can skip it; the
        /// last column reads "Tps d'attente" in In mode and "Heure sortie" in any other mode.
        /// </summary>
        private WaitingLineEntity GetHeader()
        {
            return new WaitingLineEntity()
            {
                UserShortNumber = "N°",
                Name = "Client",
                Surname = string.Empty,
                WaitingDuration = ((this.Mode == WaitingLineMode.In) ? "Tps d'attente" : "Heure sortie"),
                BackgroundColor = Color.FromHex("D9D9D9"),
                IsHeader = true
            };
        }

        #endregion
    }
}
