/*
 * Drives a stock screen. Bindable properties raise change notifications, and commands switch
 * between scanner and manual input, open the camera page, go back, and show a committed code in an
 * info toaster. ResetData fills StockModel with four colors; each color holds four stores and four
 * sizes, and each size holds one quantity per store, all labelled from their loop indices. A
 * scanner reading goes through OnReadScan, which returns to scan mode if needed and then runs the
 * commit command. OnScanModeChanged keeps the manual and scan flags opposite, and ManualInputEntry
 * must be set before it enters manual mode.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows.Input;
using ZenraDor.Controllers;
using Xamarin.Forms;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.Stock.Entity;
using ZenraDor.Entities.Stock.Model;
using ZenraDor.Entities.Magasin;
using ZenraDor.Entities.Inventory.Model;
using ZenraDor.Platform.Common.Connection;

namespace ZenraDor.ViewModels
{
    public class StockViewModel : ConnectedMenuViewModel
    {

        public StockViewModel(INavigationMediator navigationManager) : base(navigationManager)
        {

        }

        public StockViewModel(INavigationMediator navigationManager, IConnectionService connHlp) : base(navigationManager, connHlp)
        {

        }

        #region Bindable Properties

        /// <summary>
        /// Each setter below stores and notifies only when the value differs, so assigning the
        /// current value raises no PropertyChanged.
        /// </summary>
        private string scanModeBtnIcon;
        [DataMember]
        public string ScanModeBtnIcon
        {
            get
            {
                return (scanModeBtnIcon);
            }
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
        /// ResetData and OnScanModeChanged set this opposite to IsScanInputActivated.
        /// </summary>
        private bool isManualInputActivated;
        [DataMember]
        public bool IsManualInputActivated
        {
            get
            {
                return (isManualInputActivated);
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

        private bool isScanInputActivated;
        [DataMember]
        public bool IsScanInputActivated
        {
            get
            {
                return (isScanInputActivated);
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


        /// <summary>
        /// Holds the code being entered. OnScanModeChanged clears it on entering manual mode, and
        /// OnReadScan sets it to each scanner reading.
        /// </summary>
        private string inputItemCode;
        [DataMember]
        public string InputItemCode
        {
            get
            {
                return (inputItemCode);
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

        /// <summary>
        /// ResetData assigns a new instance each time, replacing the whole tree the view binds to.
        /// </summary>
        private StockModel stockModel;
        [DataMember]
        public StockModel StockModel
        {
            get { return (stockModel); }
            set
            {
                if (stockModel != value)
                {
                    stockModel = value;
                    OnPropertyChanged("StockModel");
                }
            }
        }

        #endregion

        #region Refference Properties

        /// <summary>
        /// Entry that OnScanModeChanged focuses when manual input starts; it has to be assigned
        /// before that switch.
        /// </summary>
        public Entry ManualInputEntry { get; internal set; }

        #endregion

        #region Commands

        public ICommand InputItemCodeComittedCmd { get; set; }
        public ICommand ChangeScanModeCmd { get; set; }
        public ICommand StartCameraCmd { get; set; }
        public ICommand ShowItemDetailCmd { get; set; }

        #endregion

        #region Command Binding Methods

        protected override void BindCommands()
        {
            base.BindCommands();

            //Event raised when user tap title of action bar view title
            TitleTapedCommand = new Command(() =>
            {
                OnScanModeChanged();
            },
           () =>
           {
               return IsScanInputActivated;
           });

            ChangeScanModeCmd = new Command(() =>
            {
                OnScanModeChanged();
            });

            // Asks the navigator to pop up the camera page, passing this view model.
            StartCameraCmd = new Command(() =>
            {
                this.Navigator.NotifyNavigation(NavigationCommand.PopupCameraPage, this);
            });

            // Resets the screen before going back so it reopens in scan mode with a fresh
            // StockModel.
            NavigateBackwardCmd = new Command(() =>
            {
                ResetData();
                this.Navigator.NotifyNavigation(NavigationCommand.GoBack, this);
            });

            ChangeScanModeCmd = new Command(() =>
            {
                OnScanModeChanged();
            });

            // Only shows the committed code in an info toaster; the validation delegate accepts
            // every input.
            InputItemCodeComittedCmd = new Command<string>(async (sCodeInput) =>
            {
                DisplayInfoToaster(sCodeInput);
            }, (eInput) =>
            {

                // tester si l'entrée saisie est valide 
                return true;
            });

        }

        #endregion

        #region Auxiliry Methods

        /// <summary>
        /// Builds 4 colors; each has 4 stores and 4 sizes, and each size has one quantity per
        /// store, 64 quantities in all. Labels come from the indices: color 1, store 2 gives
        /// Libelle mag12 and Code 12, and size 2 of color 1 gives Ean13 "ean13 21" and Size "xs21".
        /// For color 1, store 3 and size 2, Stck, Sold and Remain are all 132.
        /// </summary>
        public override void ResetData()
        {
            const int NB_MAG = 4;
            const int NB_COLOR = 4;
            const int NB_SIZE = 4;

            Title = "Gestion de stock";
            ScanModeBtnIcon = "Keyboard.png";
            IsManualInputActivated = false;
            IsScanInputActivated = true;
            this.StockModel = new StockModel()
            {
                StockEntity = new StockEntity() { ProductLabel = "Label produit", ProductCode = "Code produit" },
                ProductModelCollection = new System.Collections.ObjectModel.ObservableCollection<StockProductModel>()
            };

            for (int i = 0; i < NB_COLOR; i++)
            {
                this.StockModel.ProductModelCollection.Add(new StockProductModel()
                {
                    BackgroundColor = Color.FromRgb(190, 190, 190),
                    ProductEntity = new StockProductEntity() { Color = "Couleur" + i.ToString() },
                    MagasinModelCollection = new System.Collections.ObjectModel.ObservableCollection<StockMagasinModel>(),
                    ProductDetailModelCollection = new System.Collections.ObjectModel.ObservableCollection<StockProductDetailModel>()
                });

                for (int j = 0; j < NB_MAG; j++)
                {
                    this.StockModel.ProductModelCollection[i].MagasinModelCollection.Add(new StockMagasinModel()
                    {
                        MagasinEntity = new MagasinEntity()
                        {
                            Libelle = "mag" + i.ToString() + j.ToString(),
                            Actif = "0",
                            Code = i.ToString() + j.ToString()
                        }
                    });
                }

                for (int j = 0; j < NB_SIZE; j++)
                {
                    this.StockModel.ProductModelCollection[i].ProductDetailModelCollection.Add(new StockProductDetailModel()
                    {
                        ProductDetailEntity = new StockProductDetailEntity()
                        {
                            Ean13 = "ean13 " + j.ToString() + i.ToString(),
                            Size = "xs" + j.ToString() + i.ToString()
                        },
                        QuantityModelCollection = new System.Collections.ObjectModel.ObservableCollection<StockQuantityModel>()
                    });

                    // The quantity loop reuses NB_MAG, so position k in each
                    // QuantityModelCollection lines up with store k in MagasinModelCollection of
                    // the same color.
                    for (int k = 0; k < NB_MAG; k++)
                    {

                        this.StockModel.ProductModelCollection[i].ProductDetailModelCollection[j].QuantityModelCollection.Add(new StockQuantityModel()
                        {
                            QuantityEntity = new StockQuantityEntity()
                            {
                                Stck = i.ToString() + k.ToString() + j.ToString(),
                                Sold = i.ToString() + k.ToString() + j.ToString(),
                                Remain = i.ToString() + k.ToString() + j.ToString()
                            }
                        });

                    }

                }
            }
        }

        /// <summary>
        /// A scanner reading takes over from manual entry: manual mode is switched off first, then
        /// the code is shown and passed to the commit command. Execute is called directly, without
        /// asking CanExecute.
        /// </summary>
        protected override void OnReadScan(string readString)
        {
            //commande bippeur est privilégié sur autre mode 
            if (IsManualInputActivated == true)
            {
                OnScanModeChanged();
            }

            InputItemCode = readString;
            InputItemCodeComittedCmd.Execute(readString);
        }

        /// <summary>
        /// Flips manual mode. Entering it clears the code, focuses ManualInputEntry, turns scan
        /// input off and sets the icon to Barcode.png for the way back. Leaving it turns scan input
        /// back on with the Keyboard.png icon. Being virtual, overrides can change the single
        /// switch used by the scanner, the title tap and the mode button.
        /// </summary>
        protected virtual void OnScanModeChanged()
        {
            this.IsManualInputActivated = !IsManualInputActivated;

            if (this.IsManualInputActivated == true)
            {
                this.InputItemCode = string.Empty;
                this.ManualInputEntry.Focus();
                this.IsScanInputActivated = false;
                this.ScanModeBtnIcon = "Barcode.png";
            }
            else
            {
                this.IsScanInputActivated = true;
                this.ScanModeBtnIcon = "Keyboard.png";
            }
        }



        #endregion
    }
}
