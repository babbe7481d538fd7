/*
 * Builds the main-menu screen model: French button captions exposed as bindable properties, and
 * one navigation command per button that hands a NavigationCommand, with this view model as
 * sender, to the Navigator supplied through the constructor. Captions are written by
 * InitializeTitles at construction and again on ResetData, before the base reset runs. A barcode
 * read from the scanner is stored in LastScannedString and then used to pick a screen: a match on
 * the EAN-13 card pattern opens output control, and any other string opens customer welcome.
 */
using System;
using System.Windows.Input;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using ZenraDor.Controllers;
using Xamarin.Forms;
using ZenraDor.Entities.Common;
using ZenraDor.Helpers;
using ZenraDor.Platform.Common.Connection;

namespace ZenraDor.ViewModels
{
    public class MainMenuViewModel : ConnectionClientViewModel
    {
        /// <summary>
        /// Backing fields for the bindable captions and the last scan; each is written only through
        /// its property so that bound views receive PropertyChanged.
        /// </summary>
        private string welcomeTitle;
        private string outputControlTitle;
        private string returnControlTitle;
        private string exchangeTitle;
        private string stockTitle;
        private string listTitle;
        private string connectionTitle;
        private string aboutTitle;
        private string mainMenu1Title;
        private string posteTitle;
        private string lastScannedString;

        /// <summary>
        /// Both constructors defer to the base class with or without a connection service and then
        /// fill the captions, so a new instance never exposes null titles.
        /// </summary>
        public MainMenuViewModel(INavigationMediator navigationItem):
                base(navigationItem)
        {
            InitializeTitles();
        }

        public MainMenuViewModel(INavigationMediator navigationItem, IConnectionService connService):
                base(navigationItem, connService)
        {
            InitializeTitles();
        }

        #region Publics Members
        /// <summary>
        /// Every caption setter follows the same rule: PropertyChanged is raised only when the new
        /// string differs from the stored one, so re-assigning the same text in ResetData causes no
        /// redundant view refresh.
        /// </summary>
        [DataMember]
        public string WelcomeTitle
        {
            get { return welcomeTitle; }
            set
            {
                if (welcomeTitle != value)
                {
                    welcomeTitle = value;
                    OnPropertyChanged("WelcomeTitle");
                }
            }
        }

        [DataMember]
        public string OutputControlTitle
        {
            get { return outputControlTitle; }
            set
            {
                if (outputControlTitle != value)
                {
                    outputControlTitle = value;
                    OnPropertyChanged("OutputControlTitle");
                }
            }
        }

        [DataMember]
        public string ReturnControlTitle
        {
            get { return returnControlTitle; }
            set
            {
                if (returnControlTitle != value)
                {
                    returnControlTitle = value;
                    OnPropertyChanged("ReturnControlTitle");
                }
            }
        }


        [DataMember]
        public string ExchangeTitle
        {
            get { return exchangeTitle; }
            set
            {
                if (exchangeTitle != value)
                {
                    exchangeTitle = value;
                    OnPropertyChanged("ExchangeTitle");
                }
            }
        }

        [DataMember]
        public string StockTitle
        {
            get { return stockTitle; }
            set
            {
                if (stockTitle != value)
                {
                    stockTitle = value;
                    OnPropertyChanged("StockTitle");
                }
            }
        }

        [DataMember]
        public string ListTitle
        {
            get { return listTitle; }
            set
            {
                if (listTitle != value)
                {
                    listTitle = value;
                    OnPropertyChanged("ListTitle");
                }
            }
        }


        [DataMember]
        public string ConnectionTitle
        {
            get { return connectionTitle; }
            set
            {
                if (connectionTitle != value)
                {
                    connectionTitle = value;
                    OnPropertyChanged("ConnectionTitle");
                }
            }
        }


        [DataMember]
        public string AboutTitle
        {
            get { return aboutTitle; }
            set
            {
                if (aboutTitle != value)
                {
                    aboutTitle = value;
                    OnPropertyChanged("AboutTitle");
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
                    OnPropertyChanged("MainMenu1Title");
                }
            }
        }

        [DataMember]
        public string PosteTitle
        {
            get { return posteTitle; }
            set
            {
                if (posteTitle != value)
                {
                    posteTitle = value;
                    OnPropertyChanged("PosteTitle");
                }
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// Settable so BindCommands can assign them; until it has run, these are null and a bound
        /// button has no action.
        /// </summary>
        public ICommand WelcomeCmd { get; set; }
        public ICommand OutputControlCmd { get; set; }
        public ICommand ReturnControlCmd { get; set; }
        public ICommand ExchangeCmd { get; set; }
        public ICommand StockCmd { get; set; }
        public ICommand ConnectionCmd { get; set; }
        public ICommand AboutCmd { get; set; }
        public ICommand ListCmd { get; set; }
        public ICommand MainMenu1Cmd { get; set; }
        public ICommand PosteCmd { get; set; }
        #endregion

        #region Attributs
        /// <summary>
        /// Holds the raw string from the most recent scan, set before it is matched, so the value
        /// stays readable after the navigation it triggers.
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
                    OnPropertyChanged("LastScannedString");
                }
            }
        }
        #endregion

        /// <summary>
        /// The base bindings are created first, then each menu command is replaced with a lambda
        /// that awaits the Navigator; every command passes this as the sender so the mediator knows
        /// which screen asked.
        /// </summary>
        protected override void BindCommands()
        {
            base.BindCommands();

             // Customer-welcome button; the scan handler below takes the same destination for any
             // code that is not a card barcode.
             WelcomeCmd = new Command(
                async () => {
                    await this.Navigator.NotifyNavigation(NavigationCommand.WelcomeCustomer, this);
                });

            OutputControlCmd = new Command(
                async () => {
                    await this.Navigator.NotifyNavigation(NavigationCommand.OutputControl, this);
                });

            ReturnControlCmd = new Command(
                async () => {
                    await this.Navigator.NotifyNavigation(NavigationCommand.ReturnControl, this);
                });

             ExchangeCmd = new Command(
                async () => {
                    await this.Navigator.NotifyNavigation(Entities.Common.NavigationCommand.Exchange, this);
                });

            StockCmd = new Command(
                async () => {
                    await this.Navigator.NotifyNavigation(Entities.Common.NavigationCommand.Stock, this);
                });


            ListCmd = new Command(
                async () => {
                    await this.Navigator.NotifyNavigation(Entities.Common.NavigationCommand.List, this);
                });

             ConnectionCmd = new Command(
                async () => {
                    await this.Navigator.NotifyNavigation(Entities.Common.NavigationCommand.NetworkParameter, this);
                });

            AboutCmd = new Command(
                async () => {
                    await this.Navigator.NotifyNavigation(NavigationCommand.About, this);
                });

            // The "Autres fonctions" button maps to NavigationCommand.GoNext rather than to a
            // named screen.
            MainMenu1Cmd = new Command(
                async () => {
                    await this.Navigator.NotifyNavigation(NavigationCommand.GoNext, this);
                });

            PosteCmd = new Command(
                async () => {
                    await this.Navigator.NotifyNavigation(NavigationCommand.PosteAssociation, this);
                });
        }

        /// <summary>
        /// Every scan leads to a navigation, because both branches call NotifyNavigation; there is
        /// no path that only records the string.
        /// </summary>
        protected override void OnReadScan(string readString)
        {
            this.LastScannedString = readString;
            // The regex is taken from RegexHelper; a string matching Ean13FollowingCardPatern goes
            // to OutputControl, the same target as the "Pointage Sortie" button.
            if(Regex.IsMatch(this.LastScannedString, RegexHelper.Ean13FollowingCardPatern) == true)
            {
                this.Navigator.NotifyNavigation(NavigationCommand.OutputControl, this);
            }
            else
            {
                // Any other non-matching read, including arbitrary text, lands on the
                // customer-welcome screen.
                this.Navigator.NotifyNavigation(NavigationCommand.WelcomeCustomer, this);
            }
        }

        /// <summary>
        /// Sets all ten captions shown on the menu; because the setters compare values, calling it
        /// again after a reset only notifies views for titles that actually changed.
        /// </summary>
        private void InitializeTitles()
        {
            WelcomeTitle                            = "Accueil client";
            OutputControlTitle      = "Pointage Sortie";
            ReturnControlTitle    = "Pointage Retour";
            ExchangeTitle                    = "Echange";
            StockTitle                             = "Stock";
            ListTitle                                 = "Listes";
            ConnectionTitle                   = "Connexion";
            AboutTitle                            = "A propos";
            MainMenu1Title                    = "Autres fonctions";
            PosteTitle                             = "Association poste";
        }

        /// <summary>
        /// Titles are restored first and base.ResetData runs afterwards, so anything the base reset
        /// does already sees the default captions.
        /// </summary>
        public override void ResetData()
        {
            this.InitializeTitles();

            base.ResetData();
        }
    }
}
