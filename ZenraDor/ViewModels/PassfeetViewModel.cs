/*
 * Handles code lookups for a list screen. The commit command takes a scanned or typed code, resets
 * the screen, loads matching entries on a background thread through PassFeetMessageFactory, checks
 * the answer with ChekMessageConformity and turns each entry into a colored row. A loading dialog
 * stays up from the start of the lookup until after the outcome is shown. ResetData restores the
 * title and scan-mode flags that the command relies on, and GetHeader supplies the column-title
 * row.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using ZenraDor.Controllers;
using ZenraDor.Entities.Common;
using ZenraDor.Helpers;
using ZenraDor.Platform.Common.MessageFactory;
using ZenraDor.Entities.PassFeet.Entity;
using ZenraDor.Entities.PassFeet.Model;
using ZenraDor.Entities.PassFeet.Message;
using ZenraDor.Platform.Common.Connection;
using Acr.UserDialogs;

namespace ZenraDor.ViewModels
{
    public class PassfeetViewModel : BaseListItemViewModel
    {
        public PassfeetViewModel(INavigationMediator navigationManager) : base(navigationManager)
        {
        }

        public PassfeetViewModel(INavigationMediator navigationManager, IConnectionService connHlp) : base(navigationManager, connHlp)
        {
        }

        protected override void BindCommands()
        {
            base.BindCommands();
            
            // ResetData runs before the back navigation so the title and flags are at their
            // defaults when the screen is shown again.
            NavigateBackwardCmd = new Command(() =>
            {
                ResetData();
                this.Navigator.NotifyNavigation(NavigationCommand.GoBack, this);
            });

            ChangeScanModeCmd = new Command(() =>
            {
                OnScanModeChanged();
            });

            InputItemCodeComittedCmd = new Command<string>(async (sCodeInput) =>
            {
                PassFeetModel model = null;
                int iIndexColor = 0;
                int iChkResult = 0;
                string sErrorMsg = string.Empty;
                (PassFeetGetMessage msgAnswer, bool bLoadResult, string sLoadMsg) msgLoadResult = (null, false, string.Empty);

                // Each lookup first restores the title and scan-mode defaults through ResetData,
                // before the new answer is processed.
                ResetData();

                UserDialogs.Instance.ShowLoading("Chargement Scan Feet");
                msgLoadResult = await LoadData(sCodeInput);
                if (msgLoadResult.bLoadResult)
                {
                    // A negative conformity code shows sErrorMsg as an error, AllOk builds the
                    // rows, and any other non-negative code shows sErrorMsg as a warning without
                    // adding rows.
                    iChkResult = ChekMessageConformity(msgLoadResult.msgAnswer, out sErrorMsg);
                    if (iChkResult >= 0)
                    {
                        if (iChkResult == (int)ReturnCodeEnum.AllOk)
                        {
                            if (msgLoadResult.msgAnswer.listDatas != null && msgLoadResult.msgAnswer.listDatas.Count > 0)
                            {
                                // Reverse works in place on the answer's own list, so the entry
                                // received last becomes the first row added.
                                msgLoadResult.msgAnswer.listDatas.Reverse();
                                foreach(PassFeetEntity entity in msgLoadResult.msgAnswer.listDatas)
                                {
                                    model = new PassFeetModel() { PsEntity = entity };

                                    model.CTxtColor = Color.FromHex(entity.RgbTxt);
                                    
                                    // iIndexColor starts at 0, so rows alternate starting with
                                    // cOddLineColor: rows 0, 2, 4 get cOddLineColor and rows 1, 3
                                    // get cPeerLineColor.
                                    if (iIndexColor % 2 == 0)
                                    {
                                        model.BackgroundColor = cOddLineColor;
                                    }
                                    else
                                    {
                                        model.BackgroundColor = cPeerLineColor;
                                    }

                                    //update gradient to see
                                    if (String.IsNullOrEmpty(entity.Rgb) == false)
                                    {
                                        // A non-empty Rgb gives a solid gradient by using the same
                                        // color at both ends; if parsing throws, the gradient
                                        // falls back to the row's alternating background, the same
                                        // as an empty Rgb.
                                        try
                                        {
                                            model.StartGradientBckcolor = Color.FromHex(entity.Rgb);
                                            model.EndGradientBckcolor = model.StartGradientBckcolor;
                                        }
                                        catch (Exception)
                                        {
                                            model.StartGradientBckcolor = model.BackgroundColor;
                                            model.EndGradientBckcolor = model.BackgroundColor;
                                        }
                                    }
                                    else
                                    {
                                        model.StartGradientBckcolor = model.BackgroundColor;
                                        model.EndGradientBckcolor = model.BackgroundColor;
                                    }

                                    iIndexColor++;

                                    this.AddItemInList(model);
                                }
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

                UserDialogs.Instance.HideLoading();
                
            }, (eInput) =>
            {

                // tester si l'entrée saisie est valide 
                return true;
            });

        }

        /// <summary>
        /// Calls the base reset, then puts the screen in scan mode: scanner input on, manual input
        /// off, and the button icon set to Keyboard.png.
        /// </summary>
        public override void ResetData()
        {
            base.ResetData();

            Title = "PassFeet";
            ScanModeBtnIcon = "Keyboard.png";
            IsManualInputActivated = false;
            IsScanInputActivated = true;
        }

        /// <summary>
        /// Builds the column-title row: its entity fields hold the titles, IsHeader marks it and
        /// its background is solid light gray. It writes into PsEntity directly, so it relies on
        /// PassFeetModel creating that entity.
        /// </summary>
        protected override BaseModel GetHeader()
        {
            PassFeetModel header = new PassFeetModel();

            header.IsVisible = true;
            header.BackgroundColor = Color.LightGray;
            header.StartGradientBckcolor = Color.LightGray;
            header.EndGradientBckcolor = Color.LightGray;
            header.IsHeader = true;
            header.IsVisible = true;
            header.PsEntity.Name = "Nom";
            header.PsEntity.Surname = "Prenom";
            header.PsEntity.ScanFeet = "ScanFeet";

            return (header);
        }

        /// <summary>
        /// Runs the factory's blocking GetData on the thread pool and awaits it, then reads
        /// SendProcessOk from the same factory instance. The tuple carries the answer only on
        /// success; otherwise the answer is null and the message is the factory's ErrorMessage, or
        /// a fixed French text when that is empty.
        /// </summary>
        private async Task<(PassFeetGetMessage msgAnswer, bool bResult, string sMsg)> LoadData(string sCode)
        {
            bool bResult = false;
            string sMsg = string.Empty;


            PassFeetMessageFactory messFact = new PassFeetMessageFactory();
            PassFeetGetMessage msgAnswer = await Task.Run(() =>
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
    }
}
