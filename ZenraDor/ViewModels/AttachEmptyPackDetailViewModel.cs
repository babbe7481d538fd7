/*
 * Drives a list screen where each element of a rent sheet's packs is linked to an article code
 * that is either scanned or typed in. InitializeData resets the state and stores the sheet code
 * and customer name. LoadItemData then fetches the elements on a worker thread, adds them to the
 * list and selects the entry at index 1. Each committed code goes through a chain of steps: check
 * that the sheet is not open on another station, check the article against the selected element
 * (asking for confirmation when the category differs), request the association, then mark the
 * element done and move the selection to the next unlinked element. Two counters detect when every
 * element is linked, and the screen then navigates back.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.Serialization;

using Xamarin.Forms;

using Acr.UserDialogs;

using ZenraDor.Helpers;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.RentSheet.Message;
using ZenraDor.Entities.AttachEmptyPackDetail.Model;
using ZenraDor.Entities.AttachEmptyPackDetail.Entity;
using ZenraDor.Entities.AttachEmptyPackDetail.Message;
using ZenraDor.Controllers;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.Platform.Common.MessageFactory;

namespace ZenraDor.ViewModels
{
	public class AttachEmptyPackDetailViewModel : BaseListItemViewModel
	{

        #region properties

        /// <summary>
        /// Set only by InitializeData and sent with every server request; ResetData does not clear
        /// it.
        /// </summary>
        int iRentSheetCode;

        int iPckSelectedIndice;

        /// <summary>
        /// The selected entity and its list row. SelectItm keeps the two in step, and SelectNextItm
        /// clears both when no later unlinked row exists.
        /// </summary>
        AttachEmptyPackDetailEntity itmSelected;

        AttachEmptyPackDetailModel modelSelected;

        /// <summary>
        /// Number of elements loaded and number linked in this session; the sheet counts as
        /// complete when they are equal, e.g. 3 loaded and the third link made gives 3 == 3.
        /// </summary>
        int NbrPackElem;
        int NbrPackElemAssociated;

        string customer;
        [DataMember]
        public string Customer
        {
            get { return customer; }
            set
            {
                if (customer != value)
                {
                    customer = value;
                    OnPropertyChanged(nameof(Customer));
                }
            }
        }

        #endregion properties

        #region Ctor

        public AttachEmptyPackDetailViewModel(INavigationMediator navigationManager)
            : base(navigationManager)
        { }

        public AttachEmptyPackDetailViewModel(INavigationMediator navigationManager, IConnectionHelper connHlp)
            : base(navigationManager, connHlp)
        { }

        #endregion Ctor

        /// <summary>
        /// ResetData empties Customer, so the name is built after it. For example, name "A" and
        /// surname "B" give "A B".
        /// </summary>
        public void InitializeData(int iRentSheetCodeSelected, string sCustomerName, string sCustomerSurname)
        {
            ResetData();

            iRentSheetCode = iRentSheetCodeSelected;
            Customer = sCustomerName + " " + sCustomerSurname;
        }

        /// <summary>
        /// Clears the selection and counters and restores the default input state: scan on, manual
        /// off, keyboard icon. The sheet code survives so a reload can reuse it.
        /// </summary>
        public override void ResetData()
        {

            base.ResetData();

            itmSelected = null;
            modelSelected = null;
            NbrPackElem = 0;
            NbrPackElemAssociated = 0;

            Title = "Renseignement de pack";

            ScanModeBtnIcon = "Keyboard.png";
            IsManualInputActivated = false;
            IsScanInputActivated = true;
            Customer = string.Empty;

        }

        #region commands

        protected override void BindCommands()
        {

            base.BindCommands();

            ChangeScanModeCmd = new Command(() =>
            {
                OnScanModeChanged();
            });

            // The command can run only with a non-empty code. The body makes up to four server
            // calls in a fixed order, and each one must succeed before the next is attempted.
            InputItemCodeComittedCmd = new Command<string>(async (string sCodeInput) =>
                                                           {
                                                               string sMsg = string.Empty;
                                                               (bool bCheck, string sCheckMessage) = (false, string.Empty);
                                                               int iErrorCode = -1;
                                                               (AttachEmptyPackDetailGetMessage attachMessage, bool bOk, string sMessage) = (null, false, string.Empty);

                                                               //The input code has been received, we are now waiting for the result

                                                               if(IsManualInputActivated) {
                                                                   OnScanModeChanged();
                                                               }

                                                               (bCheck, sCheckMessage) = await CheckRentSheetIsOpened(Convert.ToString(iRentSheetCode));

                                                               if (!bCheck)
                                                               {
                                                                   // There is no selection before loading or after the
                                                                   // last row in order has been linked, and then a
                                                                   // warning asks the user to pick an element.
                                                                   if (itmSelected != null)
                                                                   {
                                                                       // CheckItm shows its own errors and the category
                                                                       // confirmation, so a false result stops here without
                                                                       // a further message.
                                                                       if (await CheckItm(itmSelected, sCodeInput))
                                                                       {
                                                                           UserDialogs.Instance.ShowLoading("Association avec article");

                                                                           (attachMessage, bOk, sMessage) = await AssoPackElemWithItmAsync(itmSelected, sCodeInput);

                                                                           UserDialogs.Instance.HideLoading();

                                                                           if (bOk)
                                                                           {

                                                                               // Negative codes are errors; the Ok code and other
                                                                               // non-negative codes both count as a successful
                                                                               // link, and the latter adds a warning.
                                                                               iErrorCode = ChekMessageConformity(attachMessage, out sMessage);

                                                                               if (iErrorCode >= 0)
                                                                               {

                                                                                   // The counter is raised before the completion test,
                                                                                   // so the link that makes the counts equal takes the
                                                                                   // navigate-back branch.
                                                                                   NbrPackElemAssociated += 1;

                                                                                   if (!CheckRentSheetCompleted())
                                                                                   {
                                                                                       // The first entity returned carries the article code
                                                                                       // and the registered step that UpdtEntities copies
                                                                                       // into the rows.
                                                                                       UpdtEntities(attachMessage.listItms.First());
                                                                                       // The message is built after UpdtEntities and before
                                                                                       // SelectNextItm, so it names the article just linked
                                                                                       // rather than the next selection.
                                                                                       sMsg = "Article " + itmSelected.ItmEntity.Code + " associé !";
                                                                                       SelectNextItm();
                                                                                   }
                                                                                   else
                                                                                   {

                                                                                       // When complete, the last row is not updated and the
                                                                                       // view navigates back, if the navigation command is
                                                                                       // set.
                                                                                       if (NavigateBackwardCmd != null)
                                                                                       {
                                                                                           NavigateBackwardCmd.Execute(null);
                                                                                       }

                                                                                       sMsg = "Tous les packs ont été renseignés.";
                                                                                   }


                                                                                   // The Ok code gives a short info toaster; any other
                                                                                   // non-negative code gives a warning lasting 6 that
                                                                                   // also carries the server message.
                                                                                   if (iErrorCode == (int)MessageFactoryHelpers.RentSheetMessageResultCode.RentSheetMessageResultCode_Ok)
                                                                                   {
                                                                                       DisplayInfoToaster(sMsg, ErrorToaster.LENGTH_SHORT);
                                                                                   }
                                                                                   else
                                                                                   {
                                                                                       DisplayWarningToaster(sMsg + " " + sMessage, 6);
                                                                                   }

                                                                               }
                                                                               else
                                                                               {
                                                                                   DisplayErrorToaster(sMessage, ErrorToaster.LENGTH_SHORT);
                                                                               }
                                                                           }
                                                                           else
                                                                           {
                                                                               DisplayErrorToaster(sMessage, ErrorToaster.LENGTH_SHORT);
                                                                           }

                                                                       }

                                                                   }
                                                                   else
                                                                   {
                                                                       DisplayWarningToaster("Veuillez séléctionner un élément du pack à associer avec un article", ErrorToaster.LENGTH_SHORT);
                                                                   }
                                                               }
                                                               else
                                                               {
                                                                   DisplayErrorToaster(sCheckMessage, ErrorToaster.LENGTH_LONG);
                                                               }
                                                           }, (string arg) =>
                                                           {
                                                               return !string.IsNullOrEmpty(arg);
                                                           });
            
            // Resets the previously selected row to cPeerLineColor, then selects the tapped row.
            // The can-execute check below rejects headers, rows that are not this model type, and
            // rows already linked, and warns about the last case.
            ItemSelectedCmd = new Command<BaseModel>((BaseModel SelectedItem) =>
            {
                AttachEmptyPackDetailModel itmModel = null;

                itmModel = SelectedItem as AttachEmptyPackDetailModel;

                if (modelSelected != null)
                {
                    modelSelected.BackgroundColor = cPeerLineColor;
                }

                SelectItm(itmModel);
            }, (BaseModel SelectedItem) =>
            {
                bool bResult = false;
                AttachEmptyPackDetailModel itmModel = null;

                itmModel = SelectedItem as AttachEmptyPackDetailModel;

                if (itmModel != null && !itmModel.IsHeader)
                {
                    bResult = !itmModel.Entity.IsAssoDone;

                    if(itmModel.Entity.IsAssoDone) {
                        DisplayWarningToaster("Elément déjà associé avec un article", ErrorToaster.LENGTH_SHORT);
                    }

                }

                return bResult;
            });
        }

		#endregion commands

		#region Public methods

        /// <summary>
        /// Every path that does not add at least one element, whether a send failure, an error
        /// code, a warning code or an empty list, leaves bResult false and navigates back after
        /// showing any message.
        /// </summary>
        public async Task LoadItemData()
        {
            bool bResult = false;
            int iErrorCode = -1;
            string sMsg = string.Empty;
            AttachEmptyPackDetailGetMessage packMessage = null;
            AttachEmptyPackDetailMessageFactory messFact = new AttachEmptyPackDetailMessageFactory();
            AttachEmptyPackDetailModel packItmModel = null;

            UserDialogs.Instance.ShowLoading("Chargement des éléments de la FL");

            // The request runs on a worker thread while the loading dialog is shown. SendProcessOk
            // and ErrorMessage are read from the same factory instance after it returns.
            packMessage = await Task.Run(() =>
			{
				return messFact.LoadItemData(iRentSheetCode);
            });

            UserDialogs.Instance.HideLoading();

            if (messFact.SendProcessOk)
            {

                iErrorCode = ChekMessageConformity(packMessage, out sMsg);

                if (iErrorCode >= 0)
                {
                    if (iErrorCode == (int)MessageFactoryHelpers.RentSheetMessageResultCode.RentSheetMessageResultCode_Ok)
                    {

                        if (packMessage.listItms != null && packMessage.listItms.Count > 0)
                        {
                            foreach (AttachEmptyPackDetailEntity packItm in packMessage.listItms)
                            {

                                packItmModel = new AttachEmptyPackDetailModel() { Entity = packItm };

                                AddItemInList(packItmModel);                           
                            }

                            // Counts only the elements received, so the completion check compares
                            // against this load.
                            NbrPackElem = packMessage.listItms.Count;

                            // Index 1 is selected directly. The can-execute check of
                            // ItemSelectedCmd is bypassed, so this row is highlighted even if it
                            // is already linked.
                            SelectItm(ItemModelCollection[1] as AttachEmptyPackDetailModel);

                            bResult = true;
							
						}
                    }
                    else
                    {
                        DisplayWarningToaster(sMsg, ErrorToaster.LENGTH_SHORT);
                    }
                }
                else
                {
                    DisplayErrorToaster(sMsg, ErrorToaster.LENGTH_SHORT);
                }

            }
			else
			{
                // The reply is discarded; only the factory's error text, or a fixed fallback, is
                // shown.
                packMessage = null;

                if(!string.IsNullOrEmpty(messFact.ErrorMessage)) {
					sMsg = messFact.ErrorMessage;
                } else {
					sMsg = "Erreur durant le chargement des éléments de la fiche de location";
				}

                DisplayErrorToaster(sMsg, ErrorToaster.LENGTH_SHORT);
            }

            if (!bResult) {
                if(NavigateBackwardCmd != null) {
                    NavigateBackwardCmd.Execute(null);
                }
            }

        }

        /// <summary>
        /// The header row's column titles are written straight into the nested entities, so Entity,
        /// PackEntity and ItmEntity must already exist once a new model is constructed.
        /// </summary>
        protected override BaseModel GetHeader()
        {
            AttachEmptyPackDetailModel itmHeader = new AttachEmptyPackDetailModel();

            itmHeader.BackgroundColor = Color.LightGray;
            itmHeader.IsHeader = true;
            itmHeader.IsVisible = true;

            itmHeader.Entity.Surname = "Prénom";
            itmHeader.Entity.PackEntity.CategoryCode = "Categ";
            itmHeader.Entity.PackEntity.Duration = "Durée";
            itmHeader.Entity.ItmEntity.Code = "Code article";
            itmHeader.Entity.PackEntity.CodeSortie = string.Empty;

            return itmHeader;
        }

        /// <summary>
        /// Sends the sheet code, the element's index, category, category index and registered step,
        /// plus the article code. On a send failure it returns a null message, false, and the
        /// factory error or a fallback text; on success the text is empty.
        /// </summary>
        private async Task<(AttachEmptyPackDetailGetMessage attachMessage, bool bOk, string sMessage)> AssoPackElemWithItmAsync(AttachEmptyPackDetailEntity itm, string sItmCode)
        {
            bool bResult = true;
            string sMsg = string.Empty;
            AttachEmptyPackDetailGetMessage attachMessage = null;
            AttachEmptyPackDetailMessageFactory messFact = new AttachEmptyPackDetailMessageFactory();

            attachMessage = await Task.Run(() =>
                                           {
                                               return messFact.AssoPackElemWithItm(iRentSheetCode, itm.PackEntity.Indice, itm.PackEntity.CategoryCode,
                                                                                   sItmCode, itm.PackEntity.IndiceCodeCat, itm.CodeEtapeEnregistre);
                                           });

            // bResult takes SendProcessOk inside the condition, so the returned flag reflects the
            // send outcome.
            if (!(bResult = messFact.SendProcessOk))
            {

                attachMessage = null;

                if(!string.IsNullOrEmpty(messFact.ErrorMessage)) {
                    sMsg = messFact.ErrorMessage;
                } else {
                    sMsg = "Erreur durant l'association avec article";
                }

            }

            return (attachMessage, bResult, sMsg);

        }

        /// <summary>
        /// Marks the selected entity as linked, copies the returned article code, and gives the row
        /// cOddLineColor in place of the selection colour.
        /// </summary>
        private void UpdtEntities(AttachEmptyPackDetailEntity entity)
        {
            itmSelected.IsAssoDone = true;
            itmSelected.ItmEntity.Code = entity.ItmEntity.Code;

            if (modelSelected != null)
            {
                modelSelected.BackgroundColor = cOddLineColor;
            }

            //Update Entities registered steps because the server only send this code back in the first pack 
            foreach (AttachEmptyPackDetailModel itemModel in ItemModelCollection)
            {
                itemModel.Entity.CodeEtapeEnregistre = entity.CodeEtapeEnregistre;
            }
        }

        /// <summary>
        /// A null argument is ignored and leaves the current selection unchanged.
        /// </summary>
        private void SelectItm(AttachEmptyPackDetailModel modelToSelect)
        {

            if (modelToSelect != null)
            {
                modelToSelect.BackgroundColor = cSelectedItmColor;
                modelSelected = modelToSelect;
                itmSelected = modelSelected.Entity;
            }
        }

        /// <summary>
        /// Walks forward from the selected row and selects the first later row that is a pack model
        /// not yet linked. It does not wrap around. For example, in [header, A, B(done), C] with A
        /// selected, i goes 2 then 3 and C is chosen. If the current row is last or is not found
        /// (IndexOf gives -1), the selection is cleared.
        /// </summary>
        private void SelectNextItm()
        {
            int i = -1;
            bool bSelected = false;
            AttachEmptyPackDetailModel attachItm = null;

            if (modelSelected != null)
            {
                i = ItemModelCollection.IndexOf(modelSelected);

                while (!bSelected)
                {

                    if (i >= 0 && ItemModelCollection.Count - 1 > i)
                    {

                        attachItm = ItemModelCollection[i += 1] as AttachEmptyPackDetailModel;


                        if (attachItm != null && !attachItm.Entity.IsAssoDone)
                        {
                            bSelected = true;

                            SelectItm(attachItm);
                        }
                    }
                    else
                    {
                        bSelected = true;
                        modelSelected = null;
                        itmSelected = null;
                    }

                }


            }
        }

		/// <summary>
		/// Compares the count loaded by LoadItemData with the links made since then.
		/// </summary>
		private bool CheckRentSheetCompleted() { 
			return NbrPackElem == NbrPackElemAssociated;
		}

        /// <summary>
        /// Returns true when the server replies with result code 1 and neither an error nor a
        /// warning, using the server's message or a fixed text. It also returns true with the
        /// factory error when the request could not be sent. Any other reply gives false with an
        /// empty message. The loading dialog stays up for the whole call.
        /// </summary>
        private async Task<(bool bOpened, string sMsg)> CheckRentSheetIsOpened(string sSheetCode)
        {
            RentSheetMessageFactory messFactory = null;
            RentSheetGetMessage cheOpenMessage = null;
            (bool bOpened, string sMsg) tResult = (false, string.Empty);

            UserDialogs.Instance.ShowLoading("Vérification FL ouverte ...");

            messFactory = new RentSheetMessageFactory();

            cheOpenMessage = await Task.Run<RentSheetGetMessage>(() => 
                                                                { 
                                                                    return messFactory.IsRentSheetOpened(sSheetCode);
                                                                });


            if(messFactory.SendProcessOk) {

                if (cheOpenMessage != null 
                    && cheOpenMessage.ResultCode == 1 
                    && !cheOpenMessage.HasError 
                    && !cheOpenMessage.HasWarning) 
                {
                    tResult.bOpened = true;

                    if(!string.IsNullOrEmpty(cheOpenMessage.Message)) {
                        tResult.sMsg = cheOpenMessage.Message;
                    } else {
                        tResult.sMsg = "La fiche de location ou est présent l'article est ouverte sur un poste";
                    }

                }

            } else {
                tResult.sMsg = "Vérification FL ouverte : " + messFactory.ErrorMessage;
                // A failed check counts as opened, so no association is attempted without a
                // successful check.
                tResult.bOpened = true;
            }

            UserDialogs.Instance.HideLoading();

            return tResult;
        }

        /// <summary>
        /// Returns true at once for the Ok code. Another non-negative code means the category
        /// differs, and the user's answer in a confirm dialog decides the result. A negative code
        /// or a send failure shows an error toaster and returns false.
        /// </summary>
        private async Task<bool> CheckItm(AttachEmptyPackDetailEntity itm, string sItmCode)
        {
            bool bResult = false;
            int iErrorCode = -1;
            string sMsg = string.Empty;
            AttachEmptyPackDetailGetMessage attachMessage = null;
            AttachEmptyPackDetailMessageFactory messFact = new AttachEmptyPackDetailMessageFactory();

            attachMessage = await Task.Run(() =>
                                           {
                                               return messFact.CheckItm(iRentSheetCode, itm.PackEntity.CategoryCode, 
                                                                        sItmCode, itm.PackEntity.IndiceCodeCat, itm.PackEntity.Indice);
                                           });

            if (messFact.SendProcessOk)
            {

                iErrorCode = ChekMessageConformity(attachMessage, out sMsg);

                if (iErrorCode >= 0)
                {
                    if (iErrorCode == (int)MessageFactoryHelpers.RentSheetMessageResultCode.RentSheetMessageResultCode_Ok)
                    {
                        bResult = true;
                    }
                    else
                    {
                        ConfirmConfig confCfg = new ConfirmConfig()
                        {
                            Title = "ATTENTION Catégorie differente",
                            Message = sMsg + ". Voulez vous quand même faire l'association ?",
                            OkText = "Continuez association",
                            CancelText = "Annuler association"
                        };

                        // Waits for the user's choice; Ok continues the association and Cancel
                        // returns false.
                        bResult = await UserDialogs.Instance.ConfirmAsync(confCfg);
                    }

                }
                else
                {
                    DisplayErrorToaster(sMsg, ErrorToaster.LENGTH_SHORT);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(messFact.ErrorMessage))
                {
                    sMsg = messFact.ErrorMessage;
                }
                else
                {
                    sMsg = "Erreur durant la vérification de l'article";
                }

                DisplayErrorToaster(sMsg, ErrorToaster.LENGTH_SHORT);

            }

            return bResult;
        }

        #endregion Public methods

    }
}
