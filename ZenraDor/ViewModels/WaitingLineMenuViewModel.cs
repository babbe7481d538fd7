/*
 * Models the menu shown while the device has no active server: four captions, a not-connected
 * message and four navigation commands for queue exit, queue entry, network settings and about. It
 * extends OffLineMenuViewModel, so each constructor lets the base build itself and then assigns
 * the texts, including the inherited Title. The commands only pass a NavigationCommand and this
 * view model to the Navigator and do not await it.
 */
using System.Windows.Input;
using System.Runtime.Serialization;

using ZenraDor.Entities.Common;
using ZenraDor.Controllers;
using Xamarin.Forms;
using ZenraDor.Platform.Common.Connection;

namespace ZenraDor.ViewModels
{
    public class WaitingLineMenuViewModel : OffLineMenuViewModel
    {
        /// <summary>
        /// Backing fields written only through the properties below, so PropertyChanged reaches
        /// bound views.
        /// </summary>
        private string aboutTitle;
        private string connectionTitle;
        private string outTitle;
        private string inTitle;
        private string notConnectedMessage;

        /// <summary>
        /// Both constructor forms end with InitializeTitles, which sets the inherited Title as well
        /// as this class's captions.
        /// </summary>
        public WaitingLineMenuViewModel(INavigationMediator navigationItem):
                base(navigationItem)
        {
            InitializeTitles();
        }

        public WaitingLineMenuViewModel(INavigationMediator navigationItem, IConnectionService connService):
                base(navigationItem, connService)
        {
            InitializeTitles();
        }

        #region Publics Members
        /// <summary>
        /// As with the other properties here, the setter raises PropertyChanged only when the value
        /// actually changes.
        /// </summary>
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
        public string OutTitle
        {
            get { return outTitle; }
            set
            {
                if (outTitle != value)
                {
                    outTitle = value;
                    OnPropertyChanged("OutTitle");
                }
            }
        }

        [DataMember]
        public string InTitle
        {
            get { return inTitle; }
            set
            {
                if (inTitle != value)
                {
                    inTitle = value;
                    OnPropertyChanged("InTitle");
                }
            }
        }
        #endregion

        #region Attributs
        /// <summary>
        /// Text shown to explain why the menu is limited; it is set with the other captions at
        /// construction.
        /// </summary>
        [DataMember]
        public string NotConnectedMessage
        {
            get { return notConnectedMessage; }
            set
            {
                if (notConnectedMessage != value)
                {
                    notConnectedMessage = value;
                    OnPropertyChanged("NotConnectedMessage");
                }
            }
        }
        #endregion


        #region Commands
        public ICommand AboutCmd { get; set; }
        public ICommand ConnectionCmd { get; set; }
        public ICommand OutputBtnCmd { get; set; }
        public ICommand InputBtnCmd { get; set; }
        #endregion

        /// <summary>
        /// Base commands are bound first, then the four menu commands; NotifyNavigation is called
        /// without await, so each lambda returns immediately.
        /// </summary>
        protected override void BindCommands()
        {
            base.BindCommands();

            // The SORTIE button opens the queue in exit mode and the ENTREE button in entry mode,
            // through OutWaitingLine and InWaitingLine.
            OutputBtnCmd = new Command(
                () => {
                    this.Navigator.NotifyNavigation(NavigationCommand.OutWaitingLine, this);
                });

            InputBtnCmd = new Command(
                () => {
                    this.Navigator.NotifyNavigation(NavigationCommand.InWaitingLine, this);
                });


             ConnectionCmd = new Command(
                () => {
                    this.Navigator.NotifyNavigation(Entities.Common.NavigationCommand.NetworkParameter, this);
                });

            AboutCmd = new Command(
                () => {
                    this.Navigator.NotifyNavigation(NavigationCommand.About, this);
                });

        }

        /// <summary>
        /// Fills every caption and the inherited Title with fixed French text; the setters skip
        /// notification when the value is already equal.
        /// </summary>
        private void InitializeTitles()
        {
            // Title comes from the base class and is overwritten here so the header states that no
            // server is active.
            Title = "Aucun serveur actif";
            OutTitle = "SORTIE";
            InTitle = "ENTREE";
            ConnectionTitle = "Connexion";
            AboutTitle = "A propos";
            NotConnectedMessage = "Vous devez connecter l'appareil à un serveur ellevik";
        }

        /// <summary>
        /// Defers entirely to the base reset; the captions keep the values written by the
        /// constructor.
        /// </summary>
        public override void ResetData()
        {
                base.ResetData();
        }

    }
}
