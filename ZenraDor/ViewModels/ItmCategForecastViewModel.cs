/*
 * Drives a 30-day planning screen. A code that is entered or scanned is sent to a server through
 * ItmCategForecastMessageFactory on a worker thread, and the category, size and per-day rows that
 * come back become the header and the list items. Tapping a row requests that day's detail, using
 * the category and size kept from the last summary load, and opens a popup with the detail rows.
 * The popup's previous and next commands close it and rerun row selection on the neighbouring row,
 * so browsing days is a chain of popup close, detail load and popup open. ResetData returns the
 * screen to its empty scanning state before each new code is loaded.
 */
using System;
using ZenraDor.Entities.Common;
using System.Windows.Input;
using Xamarin.Forms;
using System.Runtime.Serialization;
using ZenraDor.Helpers;
using ZenraDor.Controllers;
using System.Diagnostics.Contracts;
using ZenraDor.Platform.Common.MessageFactory;
using ZenraDor.Entities.Caretaking.Entity;
using ZenraDor.Entities.Caretaking.Model;
using ZenraDor.Entities.Caretaking.Message;
using System.Linq;
using ZenraDor.ViewModels.PopupViewModel;
using ZenraDor.Services;
using Acr.UserDialogs;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.Pages.PopupPages;
using ZenraDor.Entities.ItmCategForecast.Model;
using ZenraDor.Entities.ItmCategForecast.Message;
using ZenraDor.Entities.ItmCategForecast.Entity;

namespace ZenraDor.ViewModels
{
    #region ItmCategForecastViewModel
    /// <summary>
    /// List view model whose rows are ItmCategForecastModel items. It keeps the category and size
    /// of the current load and the index of the row whose detail popup is open.
    /// </summary>
    public class ItmCategForecastViewModel : BaseListItemViewModel
    {
        #region Attributes
        private string txtLabelHeader;
        #endregion

        #region Constructor

        public ItmCategForecastViewModel(INavigationMediator navigationManager)
            : base(navigationManager)
        {
        }
        public ItmCategForecastViewModel(INavigationMediator navigationManager, IConnectionService connHlp)
            : base(navigationManager, connHlp)
        {
        }

        #endregion

        #region public Properties 
        /// <summary>
        /// Header text above the list. It holds a default after ResetData and becomes category and
        /// size text after a successful load. Change notification fires only when the value
        /// differs, so assigning the same text again does not refresh the view.
        /// </summary>
        [DataMember]
        public string TxtLabelHeader
        {
            get { return txtLabelHeader; }
            set
            {
                if (txtLabelHeader != value)
                {
                    txtLabelHeader = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion

        #region private properties

        /// <summary>
        /// Category and size from the last successful summary response. ItemSelectedCmd sends them
        /// with the row's day to request details, so the details match the loaded planning. Both
        /// are empty strings after ResetData, and a failed load leaves them empty.
        /// </summary>
        private String sCurrentCategCode { get; set; }
        private String sCurrentSize { get; set; }
        
        /// <summary>
        /// Position in ItemModelCollection of the row whose details were last shown. It starts at 0
        /// and is set only once a detail load has rows to show. NextCmd and PreviousCmd step from
        /// it by one.
        /// </summary>
        private int iIndexItemSelcted { get; set; }
        #endregion
        #region commands

        /// <summary>
        /// Commands passed to the detail popup to step to the neighbouring day. Their can-execute
        /// checks repeat the bounds used for bNextToEnable and bPreviousToEnable when the popup is
        /// opened.
        /// </summary>
        public ICommand NextCmd { get; set; }
        public ICommand PreviousCmd { get; set; }
        
        #endregion


        #region Public methods

        protected override void BindCommands()
        {
            base.BindCommands();

            // The open popup is closed and awaited before the next row is selected, because
            // selecting it pushes a new detail popup; without the pop, popups would pile up.
            // Example with 30 rows: index 28 passes the check (28 < 29) and loads row 29, while at
            // index 29 next is refused.
            NextCmd = new Command(async () => {
                //on ferme le popup
                await PopupNavigation.Instance.PopAsync(true);

                ItemSelectedCmd.Execute(ItemModelCollection[iIndexItemSelcted + 1]);
                return;
            },
                    () => {
                        return iIndexItemSelcted >= 0 && iIndexItemSelcted < (ItemModelCollection.Count -1);
                    });

            // Mirror of NextCmd. Index 0 refuses previous, and index 5 closes the popup and loads
            // the detail of row 4. The upper bound keeps index - 1 inside the collection.
            PreviousCmd = new Command(async () => {
                //on ferme le popup
                await PopupNavigation.Instance.PopAsync(true);

                ItemSelectedCmd.Execute(ItemModelCollection[iIndexItemSelcted - 1]);
                return;
            },
                    () => {
                        return iIndexItemSelcted > 0  && iIndexItemSelcted < ItemModelCollection.Count;
                    });

            // ResetData runs before navigation so that the stored category, size and header do not
            // stay on this view model after leaving.
            NavigateBackwardCmd = new Command(() => {

                ResetData();
                Navigator.NotifyNavigation(NavigationCommand.GoBack, this);

                });

            ChangeScanModeCmd = new Command(() => {
                OnScanModeChanged();

                });

            // Runs when a code is entered or scanned: reset, request the summary, check
            // conformity, then fill the list. Each failure level shows its own toaster and skips
            // the filling. No branch returns early, so the loading dialog opened below is hidden
            // at the end of every path.
            InputItemCodeComittedCmd = new Command<string>(async (string sCodeInput) => {
                int iCheckResult = 0;
                String sMsg;
                ItmCategForecastModel itmModel = null;
                (ItmCategForecastGetMessage itmResult, bool IsOk, String sMsgResult) tplMess = (null, false, string.Empty);

                // ResetData must come before Title is set because it writes the default title. In
                // the reverse order, the entered code would be overwritten by "Planning".
                ResetData();
                this.Title = sCodeInput;

                //On lance une demande au serveur ellevik
                UserDialogs.Instance.ShowLoading("Chargement planning", null);

                // When sending failed, IsOk is false and itmResult is null, so itmResult must not
                // be read on that path.
                tplMess = await LoadData(sCodeInput);

                if (tplMess.IsOk)
                {
                    // A negative result is shown as an error, AllOk fills the list, and any other
                    // non-negative code is shown as a warning. sMsg holds the text for each case.
                    iCheckResult = ChekMessageConformity(tplMess.itmResult, out sMsg);

                    if (iCheckResult >= 0)
                    {
                        if (iCheckResult == (int)ReturnCodeEnum.AllOk)
                        {
                            if (tplMess.itmResult.forecastMsg != null)
                            {
                                sCurrentCategCode = tplMess.itmResult.forecastMsg.sCateg;
                                sCurrentSize = tplMess.itmResult.forecastMsg.sSize;

                                // Example: category A and size 42 give the header "Planning 30jrs
                                // catégorie A et taille 42".
                                TxtLabelHeader = "Planning 30jrs catégorie " + tplMess.itmResult.forecastMsg.sCateg + " et taille " + tplMess.itmResult.forecastMsg.sSize;
                                //on alimente les donnée
                                if ((tplMess.itmResult.forecastMsg.listData != null) && (tplMess.itmResult.forecastMsg.listData.Count > 0))
                                {
                                    // Each returned entity gets its own model, with text and
                                    // background colours parsed from its hex strings, and is
                                    // passed to AddItemBottom in the order received.
                                    foreach (ItmCategForecastEntity evt in tplMess.itmResult.forecastMsg.listData)
                                    {
                                        itmModel = new ItmCategForecastModel();
                                        itmModel.IcfEntity = evt;

                                        itmModel.CTxtColor = Color.FromHex(evt.RgbTxt);
                                        itmModel.CBckColor = Color.FromHex(evt.RgbBck);

                                        AddItemBottom(itmModel);
                                    }
                                }

                                //on affiche éventuellement le message général de réussite
                                DisplayInfoToaster(sMsg);
                            }
                            else
                            {
                                DisplayErrorToaster("Les données retournées pas ellevik n'ont pas pu être récupérer correctement");
                            }
                            
                        }
                        else
                        {
                            //il y a un problème autre
                            DisplayWarningToaster(sMsg);
                        }
                    }
                    else
                    {
                        //on a eu un problème à l'analyse des données retournées 
                        
                        DisplayErrorToaster(sMsg);
                    }
                }
                else
                {
                    // Send failure: the text comes from LoadData and is either the factory's error
                    // or its default message.
                    DisplayErrorToaster(tplMess.sMsgResult);
                }

                UserDialogs.Instance.HideLoading();
            },
                    (eInput) => {
                        return true;
                    });

            // Runs when a row is tapped or when NextCmd or PreviousCmd pick a neighbour. It needs
            // an ItmCategForecastModel with an entity and a non-empty Day; otherwise it shows an
            // error and sends no request.
            ItemSelectedCmd = new Command<BaseModel>(async (SelectedItem) => {
                int iCheckResult = 0;
                (ItmCategForecastGetMessage itmResult, bool IsOk, String sMsgResult) tplMess = (null, false, string.Empty);
                String sMsgResult = string.Empty;

                // The as cast yields null for any other BaseModel type, which is then handled the
                // same way as a null item.
                ItmCategForecastModel itmModDetails = SelectedItem as ItmCategForecastModel;

                if ((itmModDetails != null) && (itmModDetails.IcfEntity != null))
                {
                    if (!String.IsNullOrEmpty(itmModDetails.IcfEntity.Day))
                    {
                        //On lance une demande au serveur ellevik
                        UserDialogs.Instance.ShowLoading("Chargement détail planning", null);

                        tplMess = await LoadDetailsData(sCurrentCategCode, sCurrentSize, itmModDetails.IcfEntity.Day);

                        if (tplMess.IsOk)
                        {
                            iCheckResult = ChekMessageConformity(tplMess.itmResult, out sMsgResult);

                            if (iCheckResult >= 0)
                            {
                                if (iCheckResult == (int)ReturnCodeEnum.AllOk)
                                {
                                    if (tplMess.itmResult.forecastDetailsMsg != null)
                                    {
                                        //on alimente les donnée
                                        if ((tplMess.itmResult.forecastDetailsMsg.listData != null) && (tplMess.itmResult.forecastDetailsMsg.listData.Count > 0))
                                        {

                                            //on ouvre le popup
                                            iIndexItemSelcted = ItemModelCollection.IndexOf(itmModDetails);
                                            // The flags use the index just stored, so the popup's
                                            // buttons match the shown row. With 3 rows, row 0
                                            // gives previous false and next true, and row 2 gives
                                            // previous true and next false. A row that is not
                                            // found has index -1, which gives both false.
                                            bool bPreviousToEnable = (iIndexItemSelcted > 0) && (iIndexItemSelcted < ItemModelCollection.Count);
                                            bool bNextToEnable = (iIndexItemSelcted >= 0) && (iIndexItemSelcted < (ItemModelCollection.Count - 1));

                                            // The popup receives the detail rows, both step
                                            // commands and the two flags. Its title is built from
                                            // the row's Day.
                                            ItmCategForecastDetailPopup ItemCategForecastDetailPopup = new ItmCategForecastDetailPopup(new ItemCategForecastDetailsPopupVM(tplMess.itmResult.forecastDetailsMsg.listData, PreviousCmd, NextCmd, bPreviousToEnable, bNextToEnable) { Date = "Détails du " + itmModDetails.IcfEntity.Day });
                                            await PopupNavigation.Instance.PushAsync(ItemCategForecastDetailPopup, true);

                                            //on affiche éventuellement le message général de réussite
                                            DisplayInfoToaster(sMsgResult);
                                        }
                                        else
                                        {
                                            // Success with no detail rows: a warning is shown, no
                                            // popup opens, and the stored index keeps its previous
                                            // value.
                                            DisplayWarningToaster("Ellevik n'a renvoyé aucun détail planning !");

                                        }

                                    }
                                    else
                                    {
                                        DisplayErrorToaster("Les données retournées pas ellevik n'ont pas pu être récupérer correctement");
                                    }

                                }
                                else
                                {
                                    //il y a un problème autre
                                    DisplayWarningToaster(sMsgResult);
                                }
                            }
                            else
                            {
                                //on a eu un problème à l'analyse des données retournées 

                                DisplayErrorToaster(sMsgResult);
                            }
                        }
                        else
                        {
                            DisplayErrorToaster(tplMess.sMsgResult);
                        }

                        // Hidden inside the Day branch because the loading dialog is shown only
                        // there.
                        UserDialogs.Instance.HideLoading();
                    }
                    else
                    {
                        DisplayErrorToaster("Impossible de demander à ellevik le détail du planning par créaneaux car il manque la date");
                    }

                }
                else
                {
                    DisplayErrorToaster("Impossible de demander à ellevik le détail du planning par créaneaux car il y a un problème avec les données qui sont null");
                }
            });
        }

        /// <summary>
        /// Returns the screen to its empty scanning state: stored category and size emptied,
        /// default header and title, scan input on and manual input off. InputItemCodeComittedCmd
        /// relies on this so that each new load starts from the same state.
        /// </summary>
        public override void ResetData()
        {
            base.ResetData();

            sCurrentCategCode = string.Empty;
            sCurrentSize = string.Empty;
            TxtLabelHeader = "Planning 30 jrs";

            this.Title = "Planning";
            ScanModeBtnIcon = "Keyboard.png";
            IsManualInputActivated = false;
            IsScanInputActivated = true;
        }

        /// <summary>
        /// No header row is supplied for this list.
        /// </summary>
        protected override BaseModel GetHeader()
        {
            return null;
        }


        #endregion

        #region Private methods


        /// <summary>
        /// A new message factory is built for each call, so SendProcessOk and ErrorMessage describe
        /// only this request. GetData runs on a pool thread through Task.Run, which keeps the UI
        /// thread free while waiting. On failure the result is dropped, and the message is the
        /// factory's error text, or a default when that text is empty.
        /// </summary>
        private async System.Threading.Tasks.Task<(ItmCategForecastGetMessage itmResult, bool IsOk, String sMsgResult)> LoadData(string sCode)
        {
            bool bResult = false;
            string sMsgResult = string.Empty;

            ItmCategForecastMessageFactory messFact = new ItmCategForecastMessageFactory();

            //sendData data using new thread
            var itmResult = await System.Threading.Tasks.Task.Run(() => messFact.GetData(sCode));

            if (messFact.SendProcessOk)
            {
                bResult = true;
            }
            else
            {
                itmResult = null;

                if (!string.IsNullOrEmpty(messFact.ErrorMessage))
                {
                    sMsgResult = messFact.ErrorMessage;
                }
                else
                {
                    sMsgResult = "Erreur durant le chargement du planning";
                }
            }
            return (itmResult, bResult, sMsgResult);
        }

        /// <summary>
        /// Same pattern as LoadData for one day's detail, keyed by category, size and the day
        /// string. Only the default error text differs.
        /// </summary>
        private async System.Threading.Tasks.Task<(ItmCategForecastGetMessage itmResult, bool IsOk, String sMsgResult)> LoadDetailsData(string sCode, string sSize, string sDate)
        {
            bool bResult = false;
            string sMsgResult = string.Empty;

            ItmCategForecastMessageFactory messFact = new ItmCategForecastMessageFactory();

            //sendData data using new thread
            var itmResult = await System.Threading.Tasks.Task.Run(() => messFact.GetDetailsData(sCode, sSize, sDate));

            if (messFact.SendProcessOk)
            {
                bResult = true;
            }
            else
            {
                itmResult = null;

                if (!string.IsNullOrEmpty(messFact.ErrorMessage))
                {
                    sMsgResult = messFact.ErrorMessage;
                }
                else
                {
                    sMsgResult = "Erreur durant le chargement du détail planning";
                }
            }
            return (itmResult, bResult, sMsgResult);
        }
        #endregion
    }
    #endregion
}
