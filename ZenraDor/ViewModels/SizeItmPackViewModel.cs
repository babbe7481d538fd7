/*
 * Shows the items returned for each looked-up code as one group in a list capped at ten groups,
 * newest first. The commit command loads the items on a background thread, and AddItmsAssociation
 * stamps them with the running AssociationIndex and inserts them just below the first row, in bold
 * on the selection color. Before inserting, the previous newest group gets a normal font and an
 * alternating color, and when the cap is reached the oldest group is taken off the bottom of the
 * list. ResetData restarts both the group numbering and the group count.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using ZenraDor.Controllers;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.SizeItmPack;
using ZenraDor.Entities.SizeItmPack.Model;
using ZenraDor.Helpers;
using ZenraDor.Platform.Common.MessageFactory;
using ZenraDor.Entities.SizeItmPack.Message;
using System.Linq;
using ZenraDor.Platform.Common.Connection;
using Acr.UserDialogs;

namespace ZenraDor.ViewModels
{
    public class SizeItmPackViewModel : BaseListItemViewModel
    {
        /// <summary>
        /// Most groups kept in the list at once; adding an eleventh removes the oldest first.
        /// </summary>
        private readonly int iMaxAssoInList = (10);

        public SizeItmPackViewModel(INavigationMediator navigationManager) : base(navigationManager)
        {
            this.AssociationIndex = 1;
            this.iNbrAssoInList = 0;
        }

        public SizeItmPackViewModel(INavigationMediator navigationManager, IConnectionHelper connHlp) : base(navigationManager, connHlp)
        {
            this.AssociationIndex = 1;
            this.iNbrAssoInList = 0;
        }

        /// <summary>
        /// Group number stamped on every entity of one lookup; it increases by one after each
        /// group, so the newest group holds AssociationIndex - 1.
        /// </summary>
        private long AssociationIndex { get; set; }

        /// <summary>
        /// Number of groups currently in the list, compared against iMaxAssoInList.
        /// </summary>
        private int iNbrAssoInList { get; set; }

        protected override void BindCommands()
        {
            base.BindCommands();

            NavigateBackwardCmd = new Command(() =>
            {
                ResetData();
                this.Navigator.NotifyNavigation(NavigationCommand.GoBack, this);
            });

            ChangeScanModeCmd = new Command(() =>
            {
                OnScanModeChanged();
            });

            // Calls OnScanModeChanged first while manual input is active. A null or empty code
            // then does nothing, and the loading dialog covers only the lookup itself.
            InputItemCodeComittedCmd = new Command<string>(async (sCodeInput) =>
            {
                // suppression des entrées en mode manuelle tranfert du focus => snif
                if (IsManualInputActivated == true)
                {
                    OnScanModeChanged();
                }

                int iChkResult = 0;
                string sErrorMsg = string.Empty;
                (SizeItmPackGetMessage msgAnswer, bool bLoadResult, string sLoadMsg) msgLoadResult = (null, false, string.Empty);



                if (String.IsNullOrEmpty(sCodeInput) == false)
                {
                    UserDialogs.Instance.ShowLoading("Recherche article");
                    msgLoadResult = await LoadItemData(sCodeInput);
                    UserDialogs.Instance.HideLoading();

                    if (msgLoadResult.bLoadResult)
                    {
                        // Negative conformity codes are errors, AllOk adds a group only when items
                        // came back, and other non-negative codes are warnings.
                        iChkResult = ChekMessageConformity(msgLoadResult.msgAnswer, out sErrorMsg);
                        if (iChkResult >= 0)
                        {
                            if (iChkResult == (int)ReturnCodeEnum.AllOk)
                            {
                                if (msgLoadResult.msgAnswer.listItms != null &&
                                    msgLoadResult.msgAnswer.listItms.Count > 0)
                                {
                                    AddItmsAssociation(msgLoadResult.msgAnswer.listItms);
                                }
                            }
                            else
                            {
                                DisplayWarningToaster(sErrorMsg);
                            }
                        }
                        else
                        {
                            DisplayErrorToaster(sErrorMsg);
                        }
                    }
                    else
                    {
                        DisplayErrorToaster(msgLoadResult.sLoadMsg);
                    }
                }

            }, (eInput) =>
            {
                // tester si l'entrée saisie est valide 
                return true;

            });

        }

        /// <summary>
        /// Besides the scan-mode defaults, numbering restarts at 1 and the group count at 0, so the
        /// next lookup forms group 1.
        /// </summary>
        public override void ResetData()
        {
            base.ResetData();

            Title = "FixFinder";
            ScanModeBtnIcon = "Keyboard.png";
            IsManualInputActivated = false;
            IsScanInputActivated = true;
            this.AssociationIndex = 1;
            this.iNbrAssoInList = 0;
        }

        /// <summary>
        /// The header's AssociationIndex of -1 never equals a real group number, since groups start
        /// at 1, so the restyling and removal walks never treat it as part of a group.
        /// </summary>
        protected override BaseModel GetHeader()
        {
            SizeItmPackModel header = new SizeItmPackModel();

            header.IsVisible = true;
            header.BackgroundColor = Color.LightGray;
            header.IsHeader = true;
            header.IsVisible = true;
            header.Entity.Code = "Code";
            header.Entity.Tag = "Libellé";
            header.Entity.Categ = "Catégorie";
            header.Entity.Size = "Taille";
            header.Entity.ShoeSize = "Lgs";
            header.Entity.AssociationIndex = -1;

            return (header);
        }

        /// <summary>
        /// Example with ten groups listed and AssociationIndex 11: group 1 is removed from the
        /// bottom and the count drops to 9, then group 10 loses its bold style. The new items go in
        /// at positions 1, 2, 3 in their received order, and AssociationIndex becomes 12 with the
        /// count at 10.
        /// </summary>
        private void AddItmsAssociation(List<SizeItmPackEntity> lItmsEntities)
        {
            SizeItmPackModel model = null;
            // Insertion starts at index 1, below the first row, and moves down one per item so the
            // group keeps the order of lItmsEntities.
            int iLstInsertIndex = 1;

            // on retire la dernière association en tête de liste
            if (this.iNbrAssoInList >= this.iMaxAssoInList)
            {
                // Removal happens before the new group is added, so the count stays within the cap
                // afterwards.
                RemoveLastAssoFromList();
                this.iNbrAssoInList--;
            }

            // modification des fonds du dernier groupe d'asso
            UpdateBckgrdColorBeforeNewAsso();

            foreach (SizeItmPackEntity entity in lItmsEntities)
            {
                // The entity itself is modified, so its AssociationIndex is what the restyle and
                // removal walks later compare.
                entity.AssociationIndex = this.AssociationIndex;
                model = new SizeItmPackModel(entity);
                model.BackgroundColor = cSelectedItmColor;
                model.Font = FontAttributes.Bold;
                model.FontSize = 18;
                AddItemInListAt(model, iLstInsertIndex);
                iLstInsertIndex++;
            }

            this.AssociationIndex++;
            this.iNbrAssoInList++;
        }

        private async Task<(SizeItmPackGetMessage msgAnswer, bool bResult, string sMsg)> LoadItemData(string sCode)
        {
            bool bResult = false;
            string sMsg = string.Empty;

            SizeItmPackMessageFactory messFact = new SizeItmPackMessageFactory();
            SizeItmPackGetMessage msgAnswer = await Task.Run(() =>
            {
                return (messFact.GetData(sCode));
            });

            if (messFact.SendProcessOk == true)
            {
                bResult = true;
            }
            else
            {
                msgAnswer = null;
                if (String.IsNullOrEmpty(messFact.ErrorMessage) == false)
                {
                    sMsg = messFact.ErrorMessage;
                }
                else
                {
                    sMsg = "Erreur durant processus envoie/reception de demande de taille d'article associé dans pack";
                }
            }

            return (msgAnswer, bResult, sMsg);
        }

        /// <summary>
        /// Walks the list from the top, skipping the header and any row that is not a
        /// SizeItmPackModel, and restyles rows of group AssociationIndex - 1 until it reaches the
        /// first row of another group. Because the newest group sits right below the header, only
        /// that group is touched. An even group number gets cPeerLineColor and an odd one gets
        /// cOddLineColor, so group 4 turns cPeerLineColor and group 5 turns cOddLineColor. For the
        /// first group the search is for 0, which no row holds.
        /// </summary>
        private void UpdateBckgrdColorBeforeNewAsso()
        {
            SizeItmPackModel model = null;

            foreach (BaseModel itm in this.ItemModelCollection)
            {
                model = (itm as SizeItmPackModel);

                if ((model != null) && (model.IsHeader == false))
                {
                    if (model.Entity.AssociationIndex != (this.AssociationIndex - 1))
                    {
                        break;
                    }

                    model.Font = FontAttributes.None;
                    model.FontSize = 14;

                    if ((model.Entity.AssociationIndex % 2) == 0)
                    {
                        model.BackgroundColor = cPeerLineColor;
                    }
                    else
                    {
                        model.BackgroundColor = cOddLineColor;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the last row, records its group number, and keeps removing trailing rows while
        /// they belong to the same group. For example, with groups 3, 2, 1 listed top to bottom,
        /// every row of group 1 goes. The walk stops at the first row of another group or at the
        /// header, whose -1 never matches. If the last row is not a SizeItmPackModel, nothing is
        /// removed and an error toaster is shown.
        /// </summary>
        private void RemoveLastAssoFromList()
        {
            bool bFinish = false;
            long lAssoIndx = 0;
            SizeItmPackModel model = (this.ItemModelCollection.Last() as SizeItmPackModel);

            if (model != null)
            {
                // on enregistre l'index d'asso de l'élément retiré
                lAssoIndx = model.Entity.AssociationIndex;
                this.RemoveItemFromList(model);
                // on retire tt les éléments de l'asso
                while (bFinish == false)
                {
                    model = (this.ItemModelCollection.Last() as SizeItmPackModel);
                    if ((model != null) && (model.Entity.AssociationIndex == lAssoIndx))
                    {
                        this.RemoveItemFromList(model);
                    }
                    else
                    {
                        bFinish = true;
                    }
                }
            }
            else
            {
                DisplayErrorToaster("Impossible de retirer dernier élément de la liste car model null");
            }
        }
    }
}
