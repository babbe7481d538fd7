using ZenraDor.Controllers;
using ZenraDor.Entities.Common;
using ZenraDor.Platform.Common.Connection;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZenraDor.ViewModels
{
    /// <summary>
    /// Base for screens that show a list of models with a header kept at index 0. It also switches
    /// between scan and manual input and forwards read codes to InputItemCodeComittedCmd.
    /// </summary>
    public abstract class BaseListItemViewModel : ConnectedMenuViewModel
    {
        #region Properties
        [DataMember]
        public string ScanModeBtnIcon
        {
            get
            {
                return scanModeBtnIcon;
            }
            set
            {
                // Notifies only on an actual change, which avoids redundant UI refreshes. The
                // setters below follow the same rule.
                if (scanModeBtnIcon != value)
                {
                    scanModeBtnIcon = value;
                    OnPropertyChanged("ScanModeBtnIcon");
                }
            }
        }

        [DataMember]
        public bool IsManualInputActivated
        {
            get
            {
                return isManualInputActivated;
            }
            set
            {
                if (isManualInputActivated != value)
                {
                    isManualInputActivated = value;
                    OnPropertyChanged("IsManualInputActivated");
                }
            }
        }

        [DataMember]
        public bool IsScanInputActivated
        {
            get
            {
                return isScanInputActivated;
            }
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
            get
            {
                return inputItemCode;
            }
            set
            {
                if (inputItemCode != value)
                {
                    inputItemCode = value;
                    OnPropertyChanged("InputItemCode");
                }
            }
        }

        [DataMember]
        public ObservableCollection<BaseModel> ItemModelCollection
        {
            get
            {
                return itemModelCollection;
            }
            set
            {
                if (itemModelCollection != value)
                {
                    itemModelCollection = value;
                    OnPropertyChanged("ItemModelCollection");
                }
            }
        }

        public Entry ManualInputEntry { get; internal set; }

        #endregion  // Properties


        #region ctor
        /*
         * Constructor
         * @param INavigationMediator navigationManager the navigation management class for changing view during process
         * @param IConnectionService connHlp the connection helper
         */
        protected BaseListItemViewModel(INavigationMediator navigationManager) : base(navigationManager) { }
        protected BaseListItemViewModel(INavigationMediator navigationManager, IConnectionService connHlp) : base(navigationManager, connHlp) { }
        #endregion ctor

        #region read
        public ICommand InputItemCodeComittedCmd { get; set; }

        #endregion // read
        #region commands
        public ICommand ChangeScanModeCmd { get; set; }

        public ICommand StartCameraCmd { get; set; }

        public ICommand ItemSelectedCmd { get; set; }
        #endregion commands

        #region Methods

        /**
         * This method is used to bind all commands of the View Model during initialization
         */
        protected override void BindCommands()
        {
            base.BindCommands();
            // Tapping the title switches input mode only while scan input is active.
            TitleTapedCommand = new Command(() =>
            {
                OnScanModeChanged();
            }, () => IsScanInputActivated);

            ChangeScanModeCmd = new Command(() =>
            {
                OnScanModeChanged();
            });

            StartCameraCmd = new Command(() =>
            {
                Navigator.NotifyNavigation(Entities.Common.NavigationCommand.PopupCameraPage, this);
            });
        }

        /**
         * Empty the item list and add the header
         */
        public override void ResetData()
        {
            // An existing collection is cleared rather than replaced, so bindings keep the same
            // instance. A new one is created only when none exists.
            base.ResetData();
            if(ItemModelCollection != null)
            {
                if(ItemModelCollection.Count > 0)
                    ItemModelCollection.Clear();
            }
            else
            {
                ItemModelCollection = new ObservableCollection<BaseModel>();
            }

            BaseModel header = GetHeader();
            // A null header is allowed, but then nothing sits at index 0 and AddItemInList's
            // insert at position 1 fails on an empty list.
            if (header != null)
                ItemModelCollection.Add(header);
        }

        /*
         * This method is called when a scan has been performed
         * @param string readString the read string
         */
        protected override void OnReadScan(string readString)
        {
            // The field is set before the command runs, so the command sees the scanned value both
            // as its parameter and in InputItemCode. If no command is bound, the scan only fills
            // the field.
            InputItemCode = readString;
            if (InputItemCodeComittedCmd != null)
                InputItemCodeComittedCmd.Execute(readString);
        }

        /**
         * This method is called when a camera scan has been performed
         * @param readString the string correspongind to read bar code
         */
        public override void OnReadCamera(string readString)
        {
            InputItemCode = readString;
            if (InputItemCodeComittedCmd != null)
                InputItemCodeComittedCmd.Execute(readString);
        }
        #endregion  // Methods
        #region helper method
        /**
         * Method use to change input method from scan to manual and vice versa
         */
        protected virtual void OnScanModeChanged()
        {
            //reverse boolean value
            IsManualInputActivated = !IsManualInputActivated;

            // After this, IsScanInputActivated is always the inverse of IsManualInputActivated.
            // Entering manual mode clears the typed code.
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

        /**
         * This method is used to add an item to the inventory item list
         * @param itemToAdd the item to add to the list
         */
        protected virtual void AddItemInList(BaseModel itemToAdd)
        {
            //position is 1 in order to be below the header
            AddItemInListAt(itemToAdd, 1);
        }

        /**
         * This method is used to add an item to the item list
         * @param itemToAdd the item to add to the list
         */
        protected virtual void AddItemInListAt(BaseModel itemToAdd, int iPos)
        {
            // Insert throws if iPos exceeds Count. Position 1 is valid only while the header, or
            // another item, is already there.
            if(itemToAdd != null && ItemModelCollection != null)
                ItemModelCollection.Insert(iPos, itemToAdd);
            else
            {
                DisplayErrorToaster("Impossible d'ajouter l'élément à la liste", ErrorToaster.LENGTH_SHORT);
            }
        }

        /**
         * This method is used to add an item to the item list
         * @param itemToAdd the item to add to the list
         */
        protected virtual void AddItemBottom(BaseModel itemToAdd)
        {
            if (itemToAdd != null && ItemModelCollection != null)
                ItemModelCollection.Add(itemToAdd);
            else
            {
                DisplayErrorToaster("Impossible d'ajouter l'élément à la liste", ErrorToaster.LENGTH_SHORT);
            }
        }

        /**
         * This method is used to add an item to the inventory item list
         * @param itemToAdd the item to add to the list
         */
        protected virtual void AddItemInList(BaseEntity itemToAdd)
        {
        }

        /**
         * This method is used to remove an item of the item list
         * @param itemToRemove the item to be remove from the item list
         */
        protected virtual void RemoveItemFromList(BaseModel itemToRemove)
        {
            if (ItemModelCollection != null && itemToRemove != null)
                ItemModelCollection.Remove(itemToRemove);
            else
            {
                DisplayErrorToaster("Impossible d'enlever l'élément de la liste", ErrorToaster.LENGTH_SHORT);
            }
        }

        /// <summary>
        /// Method called to check the conformity of the message
        /// </summary>
        /// <param name="blMessToCheck">The message to check</param>
        /// <param name="sMess">string corresponding to the message/message error/warning returned</param>
        /// <returns>Integer corresponding to the error, warning or result code of the message</returns>
        protected virtual int ChekMessageConformity(BasicGetMessage blMessToCheck, out string sMess)
        {
            // A null message yields 0 and an empty text. Callers in this file treat negative codes
            // as errors.
            int iResult = 0;
            sMess = string.Empty;
            if (blMessToCheck != null)
            {
                // The error takes priority over the warning, and the warning over the result code.
                // An error or warning without a code falls through to the next case.
                if (blMessToCheck.HasError && blMessToCheck.ReturnedError.HasErrorCode)
                {
                    if (blMessToCheck.ReturnedError.HasErrorMessage)
                    {
                        sMess = blMessToCheck.ReturnedError.Message + ". Code Erreur : " + blMessToCheck.ReturnedError.Code;
                    }
                    else
                    {
                        sMess = "Erreur retourné par Ellevik. Code Erreur : " + blMessToCheck.ReturnedError.Code;
                    }
                    // Convert.ToInt32 throws if the code is not numeric.
                    iResult = System.Convert.ToInt32(blMessToCheck.ReturnedError.Code);
                }
                else if (blMessToCheck.HasWarning && blMessToCheck.ReturnedWarning.HasCode)
                {
                    if (blMessToCheck.ReturnedWarning.HasMessage)
                    {
                        sMess = blMessToCheck.ReturnedWarning.Message ?? "";
                    }
                    else
                    {
                        sMess = "Avertissement retourné par Ellevik. Code avertissment : " + blMessToCheck.ReturnedWarning.Code;
                    }
                    iResult = System.Convert.ToInt32(blMessToCheck.ReturnedWarning.Code);
                }
                else
                {
                    if (string.IsNullOrEmpty(blMessToCheck.Message))
                    {
                        sMess = "Succés !";
                    }
                    else
                    {
                        sMess = blMessToCheck.Message ?? "";
                    }
                    iResult = blMessToCheck.ResultCode;
                }
            }
            return iResult;
        }

        #endregion helper method
        #region protected helper method
        /**
         * Method from the template pattern to be be implemented in concrete class
         * this method instanciate the header for list
         * @return BaseModel the header
         */
        protected abstract BaseModel GetHeader();

        #endregion protected helper method
        #region protected
        /// <summary>
        /// Each row is painted cPeerLineColor at an even position and cOddLineColor at an odd one.
        /// Poste colours are chosen to differ from cOddLineColor.
        /// </summary>
        protected readonly Color cSelectedItmColor = Color.FromHex("99FFBB");
        protected readonly Color cPeerLineColor = Color.White;
        protected readonly Color cOddLineColor = Color.FromHex("EEEEEE");
        #endregion protected
        #region private member
        private string scanModeBtnIcon;
        private bool isManualInputActivated;
        private bool isScanInputActivated;
        private string inputItemCode;
        private ObservableCollection<BaseModel> itemModelCollection;
        #endregion private member
    }
}
