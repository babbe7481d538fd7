using ZenraDor.Controllers;
using ZenraDor.Platform.Common.Connection;
using Acr.UserDialogs;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZenraDor.ViewModels
{
    /// <summary>
    /// Base for the app's view models. It raises PropertyChanged for its bound properties, binds
    /// the shared commands and shows toasts and dialogs through UserDialogs.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        #region protected member

        /// <summary>
        /// Only the two-argument constructor sets this. UpdtToolbar, UpdtTopBarPoste and
        /// HandleEvent call through it, so a view model built with the one-argument constructor
        /// must not reach them.
        /// </summary>
        protected IConnectionService connService;

        #endregion  // protected member

        #region private member

        private string title;
        private string toolbarTitle;
        private Color toolbarBckgrdColor;
        private string toolBarPoste;
        private bool isBarPosteVisible;

        #endregion   // private member

        #region Constructor

        public BaseViewModel(INavigationMediator navigationManager)
        {
            this.Navigator = navigationManager;
            // BindCommands is virtual and runs inside the base constructor. An override therefore
            // runs before the derived constructor body, and can rely only on field initializers,
            // not on values that body assigns.
            this.BindCommands();
            ToolbarBckgrdColor = Color.White;
        }

        public BaseViewModel(INavigationMediator navigationManager, IConnectionService connService)
        {
            this.Navigator = navigationManager;
            this.connService = connService;
            // Same order as the other constructor: connService is assigned before BindCommands, so
            // overrides that build commands can capture it.
            this.BindCommands();
            ToolbarBckgrdColor = Color.White;
        }

        #endregion // Constructor

        #region Properties

        public INavigationMediator Navigator { get; set; }

        [DataMember]
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                // The setters compare before assigning, so writing an unchanged value raises no
                // PropertyChanged.
                if (title != value)
                {
                    title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        [DataMember]
        public string ToolbarTitle
        {
            get
            {
                return toolbarTitle;
            }
            set
            {
                if (toolbarTitle != value)
                {
                    toolbarTitle = value;
                    OnPropertyChanged("ToolbarTitle");
                }
            }
        }

        [DataMember]
        public Color ToolbarBckgrdColor
        {
            get
            {
                return toolbarBckgrdColor;
            }

            set
            {
                if(toolbarBckgrdColor != value)
                {
                    toolbarBckgrdColor = value;
                    OnPropertyChanged("ToolbarBckgrdColor");
                }
            }
        }

        [DataMember]
        public string ToolBarPoste
        {
            get
            {
                return toolBarPoste;
            }
            set
            {
                if(toolBarPoste != value)
                {
                    toolBarPoste = value;
                    // Only the exact empty string hides the poste bar; any other value shows it,
                    // null included. Visibility is updated before the ToolBarPoste notification,
                    // so observers of IsBarPosteVisible are told first.
                    if (string.Empty == toolBarPoste)
                        IsBarPosteVisible = false;
                    else
                        IsBarPosteVisible = true;
                    OnPropertyChanged("ToolBarPoste");
                }
            }
        }

        [DataMember]
        public bool IsBarPosteVisible
        {
            get
            {
                return isBarPosteVisible;
            }
            set
            {
                if (isBarPosteVisible != value)
                {
                    isBarPosteVisible = value;
                    OnPropertyChanged("IsBarPosteVisible");
                }
            }
        }

        #endregion  //Properties

        #region command

        public ICommand NavigateBackwardCmd { get; set; }
        public ICommand ScanReadingCommand { get; set;}

        public ICommand TitleTapedCommand { get; set; }
        public ICommand OnToolbarTapedCmd { get; set; }

        #endregion command

        #region Methods

        /**
         * This method is used to reset all parameter of the UserModel
         */
        public virtual void ResetData()
        {

        }
        
        /// <summary>
        /// Read event handler
        /// </summary>
        /// <param name="readString">The read string</param>
        protected virtual void OnReadScan(string readString)
        {
            //empty method
        }

        /// <summary>
        /// Read event handler
        /// </summary>
        /// <param name="readString">The read string</param>
        public virtual void OnReadCamera(string readString)
        {
            //empty method
        }

        /// <summary>
        /// Method that should be called before leaving a functionnality
        /// </summary>
        /// <returns>boolean inicating the functionality can be left (true), false otherwise</returns>
        protected virtual async Task<bool> WarnUserBeforeLeavingAsync()
        {
            // Exactly one prompt is shown: the pending-data warning when there are unsent changes,
            // otherwise the plain leave confirmation.
            bool bResult = false;
            //has data modification been made and not send to ellevik ?
            if(IsDataModificationInProgress())
            {
                bResult = await WarnUserDataModificationInProgressAsync();
            }
            else
            {
                bResult = await ConfirmationToLeavePopUpAsync();
            }
            return bResult;
        }

        /// <summary>
        /// Method that make a confirmation before leaving the menu
        /// </summary>
        /// <returns>boolean indicating the user want to leave (true), false otherwise</returns>
        protected virtual async Task<bool> ConfirmationToLeavePopUpAsync()
        {
            string sMessage, sTitleMessage;
            string sLeavingMenu = "Quitter le menu";
            string sCancel = "Annuler";
            
            sTitleMessage = "Vous quittez le menu !";
            sMessage = "Vous allez quitter le menu, voulez vous continuer ?";
            // Returns true when the user presses "Quitter le menu" and false on "Annuler".
            return await UserDialogs.Instance.ConfirmAsync(sMessage, sTitleMessage, sLeavingMenu, sCancel);
        }

        /// <summary>
        /// Method that make a check about data state
        /// </summary>
        /// <returns>
        /// boolean indicating whether there is data that has not been sent to ellevik (true), false
        /// otherwise
        /// </returns>
        protected virtual bool IsDataModificationInProgress()
        {
            // Default is no pending data, so WarnUserBeforeLeavingAsync shows the plain
            // confirmation unless a subclass overrides this.
            return false;
        }

        /// <summary>
        /// Method that warn user data modification is still in progress
        /// </summary>
        /// <returns>Boolean indicating whether processings should continue (true), false otherwise</returns>
        protected virtual async Task<bool> WarnUserDataModificationInProgressAsync()
        {
            // Default lets navigation continue without asking. With no await inside, the method
            // completes synchronously.
            return true;
        }

        /// <summary>
        /// Update the toolbar according to connection state
        /// </summary>
        /// <param name="bConnection">Information about the connection. True for connected, false otherwise</param>
        protected virtual void UpdtToolbar(bool bConnection)
        {
            if (bConnection)
            {
                // Both branches post to the main thread because ToolbarTitle and
                // ToolbarBckgrdColor are bound to the UI and the caller may be on another thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ToolbarTitle = "Magasin : " + connService.GetLastName();
                    // Color.Default lets the toolbar fall back to the platform background while
                    // connected.
                    ToolbarBckgrdColor = Color.Default;
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // With no last name known, the generic "no active server" text is shown
                    // instead of an empty store name.
                    if (!string.IsNullOrEmpty(connService.GetLastName()))
                    {
                        ToolbarTitle = "Magasin " + connService.GetLastName() + " déconnécté";
                    }
                    else
                    {
                        ToolbarTitle = "Aucun serveur actif";
                    }
                    ToolbarBckgrdColor = Color.FromHex("F35B61");
                });
            }
        }
        
        /// <summary>
        /// Update the top bar poste
        /// </summary>
        protected virtual void UpdtTopBarPoste()
        {
            // An empty poste string hides the bar through the ToolBarPoste setter.
            ToolBarPoste = connService.GetPosteInfo();
        }
        
        /**
         * This method is used to bind all commands during initialization
         */
        protected virtual void BindCommands()
        {
            NavigateBackwardCmd = new Command(() =>
            {
                Navigator.NotifyNavigation(Entities.Common.NavigationCommand.GoBack, this);
            });

            // CanExecute tests the untrimmed text, so a whitespace-only scan passes it and reaches
            // OnReadScan as an empty string.
            ScanReadingCommand = new Command((readingString) =>
            {
                OnReadScan(readingString.ToString().Trim());
            }, (readingString) => !string.IsNullOrEmpty(readingString.ToString()));
        }

        /**
         * This method is used to subscibe scan events
         */
        public void BindScanEvents()
        {
            // The subscription is keyed on this instance and the "PhysicalKeyboard" message name,
            // which UnbindScanEvents must use unchanged to remove it.
            MessagingCenter.Subscribe<string>(this, "PhysicalKeyboard", (readingStr) =>
            {
                // Checking CanExecute first keeps empty scans from reaching OnReadScan.
                if (ScanReadingCommand != null && ScanReadingCommand.CanExecute(readingStr))
                {
                    ScanReadingCommand.Execute(readingStr);
                    readingStr = string.Empty;
                }
            });
        }

        /**
         * This method is used to unsubscibe scan events
         */
        public void UnbindScanEvents()
        {
            MessagingCenter.Unsubscribe<string>(this, "PhysicalKeyboard");
        }

        #endregion //Methods

        #region INotifyPropertyChanged implementation

        /// <summary>
        /// used to define when a property of the class has been modified
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Method used in the set property to notify observer that a property has been modified
        /// </summary>
        /// <param name="propertyName">the property that has been modified</param>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The null-conditional call reads the handler once, so an unsubscribe between the test
            // and the call cannot cause a null reference. Because of CallerMemberName, a setter
            // calling this with no argument passes its own property name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion   // INotifyPropertyChanged implementation

        #region event handler
        /// <summary>
        /// Event handler that is common to all models
        /// Allow to update the screen when information comes from the framework
        /// </summary>
        /// <param name="sender">The object that sends the event</param>
        /// <param name="arg">The arguments of the event</param>
        public void HandleEvent(object sender, System.ComponentModel.PropertyChangedEventArgs arg)
        {
            // Null sender or arguments produce an error toast rather than an exception.
            if(sender != null && arg != null)
            {
                //if the connection state has changed
                if(arg.PropertyName == "isConnected")
                {
                    UpdtToolbar(connService.IsConnected());
                }
                else if(arg.PropertyName == "InfoAssociation" || arg.PropertyName == "PstInformation")
                {
                    UpdtTopBarPoste();
                }
            }
            else
            {
                DisplayErrorToaster("Impossible de gérér l'évenement du model d'inventaire car les arguments sont null", ErrorToaster.LENGTH_SHORT);
            }
        }
        #endregion // event handler
        #region toaster

        /// <summary>
        /// Static method to display a warning toaster. The duration is 3 seconds
        /// </summary>
        /// <param name="toasterText">string corresponding to text to display in the toaster</param>
        /// <param name="toasterDuration">duration of the toaster in seconds</param>
        public static void DisplayWarningToaster(string toasterText, int toasterDuration = ErrorToaster.LENGTH_SHORT)
        {
            // Toaster colours are opaque RGB. The duration here and in the other toasters is whole
            // seconds, used as the seconds part of a TimeSpan: 3 shows for 00:00:03, and 75 rolls
            // over to 00:01:15.
            System.Drawing.Color backgrdColor = System.Drawing.Color.FromArgb(255, 153, 51);
            DisplayToaster(toasterText, backgrdColor, toasterDuration);
        }

        /// <summary>
        /// Static method to display an info toaster. The duration is 3 seconds
        /// </summary>
        /// <param name="toasterText">string corresponding to text to display in the toaster</param>
        /// <param name="toasterDuration">duration of the toaster in seconds</param>
        public static void DisplayInfoToaster(string toasterText, int toasterDuration = ErrorToaster.LENGTH_SHORT)
        {
            System.Drawing.Color backgrdColor = System.Drawing.Color.FromArgb(0, 204, 102);
            DisplayToaster(toasterText, backgrdColor, toasterDuration);
        }

        /// <summary>
        /// Static method to display an error toaster. The duration is 3 seconds
        /// </summary>
        /// <param name="toasterText">string corresponding to text to display in the toaster</param>
        /// <param name="toasterDuration">duration of the toaster in seconds</param>
        public static void DisplayErrorToaster(string toasterText, int toasterDuration = ErrorToaster.LENGTH_SHORT)
        {
            System.Drawing.Color backgrdColor = System.Drawing.Color.FromArgb(255, 77, 77);
            DisplayToaster(toasterText, backgrdColor, toasterDuration);
        }

        /// <summary>
        /// Static method to display a toaster with a specified color and duration
        /// </summary>
        /// <param name="toasterText">string corresponding to text to display in the toaster</param>
        /// <param name="toasterColor">The toaster color</param>
        /// <param name="toasterDuration">duration of the toaster in seconds</param>
        public static void DisplayToaster(string toasterText, System.Drawing.Color toasterColor, int toasterDuration)
        {
            //display the message toast
            UserDialogs.Instance.Toast(new ToastConfig(toasterText)
            {
                Duration = new System.TimeSpan(0, 0, toasterDuration),
                BackgroundColor = toasterColor
            });
        }
        #endregion  // toaster
        #region protected method

        /// <summary>
        /// Method that is dedicated to user warning
        /// </summary>
        /// <param name="sTitle">The warning title</param>
        /// <param name="sMessage">The warning message</param>
        /// <returns>Asynchrone task</returns>
        protected async Task DisplayMessageToUser(string sTitle, string sMessage)
        {
            // If either the title or the message is null or empty, nothing is shown and the task
            // completes at once.
            if (!string.IsNullOrEmpty(sTitle) && !string.IsNullOrEmpty(sMessage))
            {
                AlertConfig messageDisp = new AlertConfig()
                {
                    Title = sTitle,
                    Message = sMessage,
                    OkText = "OK"
                };
                // Completes only after the user dismisses the alert with OK.
                await UserDialogs.Instance.AlertAsync(messageDisp);
            }
        }

        #endregion  // protected method
    }
}
