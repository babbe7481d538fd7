/*
 * Backs a secondary menu whose entries each ask the navigation mediator for one destination, with
 * the entry labels held as bindable text properties. ResetData fills the labels through
 * InitializeTitles and hides the PassFeet entry. A scan read while the menu is active is stored in
 * LastScannedString and then routed by pattern: a match on the card pattern leads to output
 * control, and anything else leads to the customer welcome flow.
 */
using ZenraDor.Controllers;
using ZenraDor.Entities.Common;
using System.Windows.Input;
using Xamarin.Forms;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using ZenraDor.Helpers;
using ZenraDor.Platform.Common.Connection;

namespace ZenraDor.ViewModels
{
     /// <summary>
     /// Menu view model built on OffLineMenuViewModel. Each property below raises change
     /// notification only when its value actually changes.
     /// </summary>
     public class MainMenu1ViewModel : OffLineMenuViewModel
    {
        #region Constructor

        public MainMenu1ViewModel(INavigationMediator navigationItem)
            : base(navigationItem)
        {
        }
        public MainMenu1ViewModel(INavigationMediator navigationItem, IConnectionService connService)
            : base(navigationItem, connService)
        {
        }
        #endregion

        #region Public Properties 
        /// <summary>
        /// Label properties bound by the menu page. Their values are written by InitializeTitles on
        /// each ResetData.
        /// </summary>
        [DataMember]
        public string InventoryTitle
        {
            get { return inventoryTitle; }
            set
            {
                if (inventoryTitle != value)
                {
                    inventoryTitle = value;
                    OnPropertyChanged();
                }
            }
        }
        [DataMember]
        public string BookingLocationTitle
        {
            get { return bookingLocationTitle; }
            set
            {
                if (bookingLocationTitle != value)
                {
                    bookingLocationTitle = value;
                    OnPropertyChanged();
                }
            }
        }
        [DataMember]
        public string MainMenu1Title
        {
            get { return mainMenu1Title; }
            set
            {
                if (mainMenu1Title != value)
                {
                    mainMenu1Title = value;
                    OnPropertyChanged();
                }
            }
        }
        [DataMember]
        public string CaretakingTitle
        {
            get { return caretakingTitle; }
            set
            {
                if (caretakingTitle != value)
                {
                    caretakingTitle = value;
                    OnPropertyChanged();
                }
            }
        }
        [DataMember]
        public string SizeItmPackTitle
        {
            get { return sizeItmPackitle; }
            set
            {
                if (sizeItmPackitle != value)
                {
                    sizeItmPackitle = value;
                    OnPropertyChanged();
                }
            }
        }

        [DataMember]
        public string AttachEmptyPackTitle
        {
            get { return attachEmptyPackTitle; }
            set
            {
                if (attachEmptyPackTitle != value)
                {
                    attachEmptyPackTitle = value;
                    OnPropertyChanged();
                }
            }
        }

        [DataMember]
        public string PassFeetTitle
        {
            get { return passFeetTitle; }
            set
            {
                if (passFeetTitle != value)
                {
                    passFeetTitle = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Controls whether the PassFeet entry is shown. ResetData sets it to false, and nothing in
        /// this class sets it to true.
        /// </summary>
        [DataMember]
        public bool IsPassFeetVisible
        {
            get { return isPassFeetVisible; }
            set
            {
                if (isPassFeetVisible != value)
                {
                    isPassFeetVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        [DataMember]
        public string ItmCategForecastTitle
        {
            get { return itmCategForecastTitle; }
            set
            {
                if (itmCategForecastTitle != value)
                {
                    itmCategForecastTitle = value;
                    OnPropertyChanged();
                }
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// One command per menu entry, each assigned in BindCommands.
        /// </summary>
        public ICommand InventoryCmd { get; set; }
        public ICommand BookingLocationCmd { get; set; }
        public ICommand CaretakingCmd { get; set; }

        public ICommand SizeItmPackCmd { get; set; }
        public ICommand AttachEmptyPackCmd { get; set; }
        public ICommand PassFeetCmd { get; set; }
        public ICommand ItmCategForecastCmd { get; set; }

        #endregion

        #region Private Attributes

        private string inventoryTitle;
        private string bookingLocationTitle;
        private string mainMenu1Title;
        private string caretakingTitle;
        private string sizeItmPackitle;
        private string attachEmptyPackTitle;
        private string passFeetTitle;
        private bool isPassFeetVisible;
        private string itmCategForecastTitle;
        #endregion

        #region Public methods

        /// <summary>
        /// Each command sends its own NavigationCommand to the mediator with this view model as
        /// sender. None has a can-execute check, so every entry stays enabled.
        /// </summary>
        protected override void BindCommands()
        {
            base.BindCommands();

            CaretakingCmd = new Command(() => {

                    Navigator.NotifyNavigation(NavigationCommand.Caretaking, this);
            });

            InventoryCmd = new Command(() => {
              

                    Navigator.NotifyNavigation(NavigationCommand.Inventory, this);

            });

            BookingLocationCmd = new Command(() => {
            

                    Navigator.NotifyNavigation(NavigationCommand.BookingLocation, this);

            });

            SizeItmPackCmd = new Command(() => {


                Navigator.NotifyNavigation(NavigationCommand.SizeItmPack, this);

            });

            AttachEmptyPackCmd = new Command(() => {


                Navigator.NotifyNavigation(NavigationCommand.AttachEmptyPack, this);

            });
            PassFeetCmd = new Command(() => {


                Navigator.NotifyNavigation(NavigationCommand.PassFeet, this);

            });

            ItmCategForecastCmd = new Command(() => {


                Navigator.NotifyNavigation(NavigationCommand.ItmCategForecast, this);

            });
        }
        #region LastScannedProperty
        /// <summary>
        /// Holds the last scan. It is set before navigation, so it already holds the scan when this
        /// view model is handed to the mediator.
        /// </summary>
        [DataMember]
        public string LastScannedString
        {
            get { return lastScannedString; }
            set
            {
                if (lastScannedString != value)
                {
                    lastScannedString = value;
                    OnPropertyChanged();
                }
            }
        }

        private string lastScannedString;
        #endregion


        /// <summary>
        /// Stores the read string, then picks the target by regex: a string matching
        /// RegexHelper.Ean13FollowingCardPatern goes to OutputControl, and any other string goes to
        /// WelcomeCustomer. readString must not be null, because Regex.IsMatch throws
        /// ArgumentNullException on null input.
        /// </summary>
        protected override void OnReadScan(string readString)
        {
            LastScannedString = readString;

            //on commence par tester si il s'agit d'une carte de fidélité client
            if (Regex.IsMatch(LastScannedString, RegexHelper.Ean13FollowingCardPatern))
            {
                Navigator.NotifyNavigation(NavigationCommand.OutputControl, this);
            }
            else
            {
                Navigator.NotifyNavigation(NavigationCommand.WelcomeCustomer, this);
            }
        }



        /// <summary>
        /// Writes the labels shown on the menu entries. Within this class it is called only from
        /// ResetData.
        /// </summary>
        private void InitializeTitles()
        {
            InventoryTitle = "Inventaire";
            BookingLocationTitle = "Localisation resa";
            MainMenu1Title = "Menu secondaire";
            CaretakingTitle = "Gardiennage";
            SizeItmPackTitle = "FixFinder";
            AttachEmptyPackTitle = "Saisie Pack Vide";
            PassFeetTitle = "Pass Feet";
            ItmCategForecastTitle = "Planning";
        }

        /// <summary>
        /// Restores the labels after the base reset and hides PassFeet, so the menu returns to the
        /// same state each time ResetData runs.
        /// </summary>
        public override void ResetData()
        {
            base.ResetData();

            InitializeTitles();
            IsPassFeetVisible = false;
        }


        #endregion
    }
}
