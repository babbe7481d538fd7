using System;

using Xamarin.Forms;
using System.Windows.Input;
using Acr.UserDialogs;

using ZenraDor.Controllers;
using ZenraDor.Entities.Caretaking.Model;
using ZenraDor.Entities.Caretaking.Message;
using ZenraDor.Entities.Common;
using ZenraDor.Helpers;
using ZenraDor.Platform.Common.MessageFactory;
using System.Threading.Tasks;
using ZenraDor.Platform.Common.Connection;

namespace ZenraDor.ViewModels
{
    public class CaretakingViewModel : BaseListItemViewModel
    {
        #region Constructor
        /// <summary>
        /// The two constructors differ only in whether a connection service is passed on to the
        /// base class.
        /// </summary>
        public CaretakingViewModel(INavigationMediator navigationManager) : base(navigationManager) { }
        public CaretakingViewModel(INavigationMediator navigationManager, IConnectionService connHlp) : base(navigationManager, connHlp) { }
        #endregion
        #region Methods
        protected override void BindCommands()
        {
            base.BindCommands();

            // Data is reset before navigating back, so the next visit starts in scan mode with an
            // empty list.
            NavigateBackwardCmd = new Command(() =>
            {
                ResetData();
                Navigator.NotifyNavigation(NavigationCommand.GoBack, this);
            });
            ChangeScanModeCmd = new Command(() => { OnScanModeChanged(); });
            InputItemCodeComittedCmd = new Command<string>(async (sCodeInput) =>
            {
                // Manual input is switched off before the search runs, so the next code comes from
                // the scanner.
                if (IsManualInputActivated)
                    OnScanModeChanged();

                CaretakingModel cItemFound = null;
                int iResCode = 0;
                string sMess;
                (CaretakingGetMessage receivedMessage, bool bResult, string sMessToShow) resLoad = (null, false, string.Empty);
                // An empty code does nothing: no search is made and no toaster is shown.
                if (!string.IsNullOrEmpty(sCodeInput))
                {
                    UserDialogs.Instance.ShowLoading("Recherche article");
                    resLoad = await LoadItemData(sCodeInput);
                    UserDialogs.Instance.HideLoading();
                    if (resLoad.bResult)
                    {
                        // A negative code is an error and nothing is added to the list. Zero or
                        // higher means an answer was received, and only AllOk brings a full
                        // entity.
                        iResCode = ChekMessageConformity(resLoad.receivedMessage, out sMess);
                        if (iResCode >= 0)
                        {
                            if (iResCode == (int)ReturnCodeEnum.AllOk)
                            {
                                CaretakingModel ctModel = new CaretakingModel(resLoad.receivedMessage.CaretakingEntity);
                                if (ctModel != null)
                                {
                                    // The raw string must be parsed before it is overwritten with
                                    // the display format, because that format cannot be parsed
                                    // back by DateTime.Parse.
                                    if (!string.IsNullOrEmpty(ctModel.CtEntity.Rentsheet.InDateTimeStr))
                                    {
                                        //Extractionn purement des dates
                                        ctModel.CtEntity.Rentsheet.InDateTime = DateTime.Parse(ctModel.CtEntity.Rentsheet.InDateTimeStr);
                                        //Format date visuellement plus clair
                                        ctModel.CtEntity.Rentsheet.InDateTimeStr = ctModel.CtEntity.Rentsheet.InDateTime.ToString("Le dd/MM/yyyy à HH:mm");
                                    }
                                    if (!string.IsNullOrEmpty(ctModel.CtEntity.Rentsheet.OutDateTimeStr))
                                    {
                                        //Extractionn purement des dates
                                        ctModel.CtEntity.Rentsheet.OutDateTime = DateTime.Parse(ctModel.CtEntity.Rentsheet.OutDateTimeStr);
                                        //Format date visuellement plus clair
                                        ctModel.CtEntity.Rentsheet.OutDateTimeStr = ctModel.CtEntity.Rentsheet.OutDateTime.ToString("Le dd/MM/yyyy à HH:mm");
                                    }

                                    //Calcule nbr de jours loué --> new TimeSpans
                                    if (!string.IsNullOrEmpty(ctModel.CtEntity.Rentsheet.InDateTimeStr) && !string.IsNullOrEmpty(ctModel.CtEntity.Rentsheet.OutDateTimeStr))
                                        ctModel.CtEntity.Rentsheet.NbrRentDays = ctModel.CtEntity.Rentsheet.InDateTime.Subtract(ctModel.CtEntity.Rentsheet.OutDateTime).TotalDays;
                                    else
                                        ctModel.CtEntity.Rentsheet.NbrRentDays = 0;

                                    if (ctModel.CtEntity.Magasin.IsSameMag)
                                        ctModel.CodemagColor = Color.Green;
                                    else
                                        ctModel.CodemagColor = Color.Orange;

                                    if (ctModel.CtEntity.Rentsheet.IsResa)
                                        ctModel.ResaIconName = "clipboardcheckgrey40";
                                    else
                                        ctModel.ResaIconName = "";

                                    cItemFound = ctModel;

                                    InputItemCode = String.Empty;
                                    DisplayInfoToaster(sMess);
                                }
                            }
                            else
                            {
                                // Other non-error codes still add a row that holds only the
                                // scanned code. Codes 12, 11 and 1 get a label; any other code
                                // leaves the name empty.
                                cItemFound = new CaretakingModel();
                                cItemFound.CtEntity.Item.Code = sCodeInput;
                                // With no Rentsheet, ItemSelectedCmd shows no details for this
                                // row.
                                cItemFound.CtEntity.Rentsheet = null;
                                if (iResCode == 12)
                                {
                                    cItemFound.CtEntity.Customer.Name = "Non loué";
                                }
                                else if (iResCode == 11)
                                {
                                    cItemFound.CtEntity.Customer.Name = "Mal retourné";
                                    var alertConfig = new AlertConfig
                                    {
                                        Title = "Article mal retourné",
                                        Message = sMess,
                                        OkText ="OK"
                                    };
                                    await UserDialogs.Instance.AlertAsync(alertConfig);
                                }
                                else if (iResCode == 1)
                                {
                                    cItemFound.CtEntity.Customer.Name = "Banalisé";
                                }
                                DisplayWarningToaster(sMess);
                            }
                            if (cItemFound != null)
                                AddItemInList(cItemFound);
                        }
                        else
                        {
                            DisplayErrorToaster(sMess);
                        }
                    }
                    else
                    {
                        DisplayErrorToaster(resLoad.sMessToShow);
                    }
                }
            },
            (eInput) => { return true; }); // always enabled press if keyboard return or scan code

            ItemSelectedCmd = new Command<BaseModel>(async (selectedModel) =>
            {
                CaretakingModel caretakingItem = selectedModel as CaretakingModel;
                // Header rows and rows without a rentsheet are ignored, so every field read below
                // is non-null.
                if (caretakingItem != null && !caretakingItem.IsHeader && caretakingItem.CtEntity != null
                    && caretakingItem.CtEntity.Item != null && caretakingItem.CtEntity.Customer != null && caretakingItem.CtEntity.Rentsheet != null)
                {
                    string smessage = "Sortie : " +
                            caretakingItem.CtEntity.Rentsheet.OutDateTimeStr +
                            "\nRetour : " +
                            caretakingItem.CtEntity.Rentsheet.InDateTimeStr +
                            String.Format("\nTotal jrs loué : {0:0.}\n", caretakingItem.CtEntity.Rentsheet.NbrRentDays) +
                            "\nLibellé : " + caretakingItem.CtEntity.Item.Label +
                            "\nCatégorie : " + caretakingItem.CtEntity.Item.CategCode +
                            "\nTaille : " + caretakingItem.CtEntity.Item.Size +
                            "\n\nCode FL : " + caretakingItem.CtEntity.Rentsheet.Code;

                    if (caretakingItem.CtEntity.Rentsheet.IsResa)
                        smessage += "\nProvenant d'une résa";

                    smessage += "\nClient : " + caretakingItem.CtEntity.Customer.Name + " " + caretakingItem.CtEntity.Customer.Surname;

                    var alertConfig = new AlertConfig
                    {
                        Title = "Détails de l'article " + caretakingItem.CtEntity.Item.Code,
                        Message = smessage,
                        OkText ="OK"
                    };
                    await UserDialogs.Instance.AlertAsync(alertConfig);
                }
            });

        }
        /// <inheritdoc/>
        public override void ResetData()
        {
            base.ResetData();
            // Base is reset first, then the scan-mode defaults are applied: scanner on and
            // keyboard off.
            Title = "Gardiennage";
            ScanModeBtnIcon = "Keyboard.png";
            IsManualInputActivated = false;
            IsScanInputActivated = true;
        }
        protected override BaseModel GetHeader()
        {
            // The header row uses the entity fields as column titles. IsHeader keeps it out of the
            // details popup.
            CaretakingModel cHeader = new CaretakingModel();
            cHeader.IsVisible = true;
            cHeader.BackgroundColor = Color.LightGray;
            cHeader.IsHeader = true;
            cHeader.IsVisible = true;
            cHeader.CtEntity.Item.Code = "Code";
            cHeader.CtEntity.Customer.Name = "Client";
            cHeader.CtEntity.Rentsheet.Surname = "Prenom";
            cHeader.CtEntity.Magasin.Code = "Mag";

            return cHeader;
        }
        private async Task<(CaretakingGetMessage receivedMessage, bool bResult, string sMessRetour)> LoadItemData(string sCode)
        {
            //Default result
            bool bResult = false;
            string sMsg = string.Empty;

            //Create MessageFactory for Caretaking
            CaretakingMessageFactory messFact = new CaretakingMessageFactory();

            //Send Message And Wait for result
            CaretakingGetMessage receivedMessage = await Task.Run(() =>
            {
                return messFact.GetCaretakingData(sCode);
            });

            // Only SendProcessOk is trusted. On failure any received message is discarded, and the
            // factory's error text is used, or a fixed text when it has none.
            if (messFact.SendProcessOk)
            {
                bResult = true;
            }
            else
            {
                receivedMessage = null;
                if (!string.IsNullOrEmpty(messFact.ErrorMessage))
                    sMsg = messFact.ErrorMessage;
                else
                    sMsg = "Erreur durant processus envoie/reception de demande à ellevik de faire l'association";
            }

            return (receivedMessage, bResult, sMsg);
        }

        #endregion
    }
}
