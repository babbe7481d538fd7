/*
 * Loads the rent sheets that have empty packs, shows each as a coloured list row under a header,
 * and lets the user pick one or read its post-it. LoadRentSheetWithEmptyPackCmd resets the view
 * model, fetches the reply on a background thread through LoadItemData, and grades it with
 * ChekMessageConformity. On an Ok code it maps post codes to colours with SetColourDictionnary,
 * then builds one row per sheet through GetColorForCodePoste and AddItemInList. Picking a
 * non-header row stores its code and customer names and sends GoNext. ColorCodePosteDictionnary is
 * shared state that ResetData clears and each load refills.
 */
using ZenraDor.Controllers;
using ZenraDor.Entities.AttachEmptyPack.Model;
using ZenraDor.Entities.Common;
using ZenraDor.Platform.Common.Connection;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace ZenraDor.ViewModels
{
    public class AttachEmptyPackViewModel : BaseListItemViewModel
    {
        #region constructor

        /**
        * Constructor for the AttachEmptyPackViewModel
        */
        public AttachEmptyPackViewModel(INavigationMediator navigationManager) : base(navigationManager){
            // -1 means no rent sheet is selected; ResetData puts the same value back.
            RentSheetCodeSelected = -1;
            // ResetData calls Clear on this dictionary, so every constructor must create it before
            // any load runs.
            ColorCodePosteDictionnary = new System.Collections.Generic.Dictionary<string, Color>();
        }

        public AttachEmptyPackViewModel(INavigationMediator navigationManager, IConnectionHelper connHlp) : base(navigationManager, connHlp)
        {
            RentSheetCodeSelected = -1;
            ColorCodePosteDictionnary = new System.Collections.Generic.Dictionary<string, Color>();
        }

        #endregion constructor
        #region property

        public int RentSheetCodeSelected { get; set; }

        /// <summary>
        /// Filled from the selected row together with RentSheetCodeSelected, and emptied by
        /// ResetData.
        /// </summary>
        public string sCustomerName { get; set; }

        public string sCustomerSurname { get; set; }

        /// <summary>
        /// Maps a post code to the gradient colour of its rows; it is refilled from lstCodePoste on
        /// each load.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, Color> ColorCodePosteDictionnary { get; set; }

        public System.Windows.Input.ICommand LoadRentSheetWithEmptyPackCmd { get; set; }

        public System.Windows.Input.ICommand PopUpPostItCmd { get; set; }

        #endregion property

        #region command

        protected override void BindCommands()
        {
            base.BindCommands();
            //command to initialize the attach empty pack controller (get the rent sheets that needs to havee empty packs attached)
            LoadRentSheetWithEmptyPackCmd = new Command(async () =>
            {
                // Drives the row striping: an even count gets cPeerLineColor and an odd count gets
                // cOddLineColor.
                int iIndexColor = 0;

                // This empties the list and puts the header back, so a reload never keeps rows or
                // colours from the previous reply.
                ResetData();
                UserDialogs.Instance.ShowLoading("Chargement des FLs");
                // On failure the tuple holds a null message and the text to show, so the failure
                // branch must not read attachInitMess.
                var mess =  await LoadItemData();
                if(mess.bMessageProcesOk)
                {
                    // A negative code is treated as an error, and any other code that is not Ok is
                    // shown as a warning; only Ok builds rows.
                    int iCodeErr = ChekMessageConformity(mess.attachInitMess, out string errMess);
                    if(iCodeErr >= 0)
                    {
                        if(iCodeErr == (int)Helpers.MessageFactoryHelpers.RentSheetMessageResultCode.RentSheetMessageResultCode_Ok)
                        {
                            // With no post codes the dictionary stays empty, and every row then
                            // falls back to LightSteelBlue.
                            if(mess.attachInitMess.lstCodePoste != null && mess.attachInitMess.lstCodePoste.Count > 0)
                            {
                                SetColourDictionnary(mess.attachInitMess.lstCodePoste);
                            }
                            if(mess.attachInitMess.listFLs != null && mess.attachInitMess.listFLs.Count > 0)
                            {
                                //build a model object for each rent sheet
                                foreach(var entity in mess.attachInitMess.listFLs)
                                {
                                    AttachEmptyPackModel attachPackModel = new AttachEmptyPackModel { Entity = entity };
                                    // The end colour is the start colour made 0.08 darker, which
                                    // gives each row a slight gradient of its post's colour.
                                    var htmlColor = GetColorForCodePoste(entity.CodePoste);
                                    attachPackModel.StartGradientBckcolor = htmlColor;
                                    attachPackModel.EndGradientBckcolor = htmlColor.AddLuminosity(-0.08);
                                    if (iIndexColor % 2 == 0)
                                    {
                                        attachPackModel.BackgroundColor = cPeerLineColor;
                                    }
                                    else
                                    {
                                        attachPackModel.BackgroundColor = cOddLineColor;
                                    }
                                    ++iIndexColor;
                                    // AddItemInList inserts at index 1, just below the header, so
                                    // rows appear in reverse order. For sheets F1, F2, F3 the list
                                    // reads header, F3, F2, F1, and the stripes still alternate:
                                    // F3 white, F2 grey, F1 white.
                                    AddItemInList(attachPackModel);
                                }
                            }
                        }
                        else
                        {
                            DisplayWarningToaster(errMess, ErrorToaster.LENGTH_SHORT);
                        }
                    }
                    else
                    {
                        DisplayErrorToaster(errMess, ErrorToaster.LENGTH_SHORT);
                    }
                }
                else
                {
                    DisplayErrorToaster(mess.sMsg, ErrorToaster.LENGTH_SHORT);
                }
                // This is reached after every branch above, so the loading dialog opened before
                // the fetch is closed whatever the reply was.
                UserDialogs.Instance.HideLoading();
            });

            ItemSelectedCmd = new Command<BaseModel>(async (SelectedItem) =>
            {
                AttachEmptyPackModel attachPackModel = null;
                attachPackModel = SelectedItem as AttachEmptyPackModel;
                // The header row shares the model type, so IsHeader is what stops it from being
                // selected.
                if(attachPackModel != null && !attachPackModel.IsHeader)
                {
                    //keep information about the selected rent sheet
                    RentSheetCodeSelected = System.Convert.ToInt32(attachPackModel.Entity.RentSheetCode);
                    sCustomerName = attachPackModel.Entity.CustomerName;
                    sCustomerSurname = attachPackModel.Entity.CustomerSurname;
                    //change the view displayed
                    await Navigator.NotifyNavigation(Entities.Common.NavigationCommand.GoNext, this);
                }
            });

            // The second delegate is the CanExecute test. It enables the command only for a model
            // row whose post-it is not empty, and that is the row the alert body reads.
            PopUpPostItCmd = new Command<BaseModel>(async (SelectedItem) =>
            {
                AttachEmptyPackModel attachPackModel = null;
                attachPackModel = SelectedItem as AttachEmptyPackModel;

                AlertConfig messageDisp = new AlertConfig()
                {
                    Title = "Post it",
                    Message = attachPackModel.Entity.PostIt,
                    OkText = "OK"
                };
                await UserDialogs.Instance.AlertAsync(messageDisp);
            }, (SelectedItem) =>
            {
                AttachEmptyPackModel attachPackModel = null;
                attachPackModel = SelectedItem as AttachEmptyPackModel;
                return attachPackModel != null && !string.IsNullOrEmpty(attachPackModel.Entity.PostIt);
            });
        }

        #endregion command
        #region method

        /**
         * Initialize the attach empty pack functionality
         * @return bool true if all works well, false otherwise
         */
        public async System.Threading.Tasks.Task<bool> InitFunctionnalityAsync()
        {
            // Only a reply without an error code sets this to true; a warning or Ok code counts as
            // success.
            bool bResult = false;
            string sMessage = "";

            Platform.Common.MessageFactory.AttachEmptyPackMessageFactory messFact = new Platform.Common.MessageFactory.AttachEmptyPackMessageFactory();
            UserDialogs.Instance.ShowLoading("Initialisation");
            // The factory call runs on a thread-pool thread so the loading dialog stays
            // responsive; SendProcessOk is read after it finishes.
            var trInitMess = await System.Threading.Tasks.Task.Run(() =>
            {
                return messFact.InitAttachEmptyPack();
            });

            if(messFact.SendProcessOk)
            {
                //chech the conformity of the entity
                if(ChekMessageConformity(trInitMess, out sMessage) < 0)
                {
                    // The same text appears when sending fails and when the reply carries an error
                    // code, so the user cannot tell the two apart.
                    DisplayErrorToaster("ATTENTION ! Ellevik n'a pas pu initialiser la fonctionnalité", ErrorToaster.LENGTH_SHORT);
                }
                else
                {
                    bResult = true;
                }
            }
            else
            {
                DisplayErrorToaster("ATTENTION ! Ellevik n'a pas pu initialiser la fonctionnalité", ErrorToaster.LENGTH_SHORT);
            }
            // Reached on every path, so the dialog opened at the start is always closed before
            // returning.
            UserDialogs.Instance.HideLoading();
            return bResult;
        }

        /**
         * Reset data of the viewModel
         */
        public override void ResetData()
        {
            base.ResetData();
            Title = "Saisie de pack vide sur FL";
            RentSheetCodeSelected = -1;
            sCustomerName = string.Empty;
            sCustomerSurname = string.Empty;
            // Clearing here lets the next SetColourDictionnary call Add without meeting keys left
            // from an earlier load.
            ColorCodePosteDictionnary.Clear();
        }

        /**
         * Instantiate the header for list display
         * @return BaseModel the header
         */
        protected override BaseModel GetHeader()
        {
            // Entity = { ... } is a nested initializer: it sets properties on the instance the
            // Entity getter returns and does not create one, so the model must already hold an
            // Entity.
            return new AttachEmptyPackModel()
            {
                BackgroundColor = Color.LightGray,
                StartGradientBckcolor = Color.LightGray,
                EndGradientBckcolor = Color.LightGray,
                IsHeader = true,
                IsVisible = true,
                Entity =
                {
                    CustomerName = "Nom",
                    CustomerSurname = "Prenom",
                    PackTotalNbr = "Pk",
                    DateAndDuration = "Sortie(j)",
                    CodePoste = "Pst"
                }
            };
        }

        /**
         * Method to retrieve the rent sheets with empty packs
         * @return the message (or null), whether the process went well and the error message
         */
        private async System.Threading.Tasks.Task<(Entities.AttachEmptyPack.Message.AttachEmptyPackGetMessage attachInitMess, bool bMessageProcesOk, string sMsg)> LoadItemData()
        {
            // This is overwritten with SendProcessOk by the assignment inside the if, so the
            // starting value is never returned.
            bool bMessProcessOk = true;
            string sMsg = string.Empty;
            Platform.Common.MessageFactory.AttachEmptyPackMessageFactory messFact = new Platform.Common.MessageFactory.AttachEmptyPackMessageFactory();
            var attachInitMess = await System.Threading.Tasks.Task.Run(() =>
            {
                return messFact.GetFlWithEmptyPacks();
            });
            //if there is an error during procces, let the user know it
            if(!(bMessProcessOk = messFact.SendProcessOk))
            {
                // The reply is dropped on a failed send, so callers only see a message when the
                // process went well.
                attachInitMess = null;
                if (!string.IsNullOrEmpty(messFact.ErrorMessage))
                {
                    sMsg = messFact.ErrorMessage;
                }
                else
                {
                    // Fallback text used when the factory gives no error message of its own.
                    sMsg = "Erreur durant le chargement des fiches de locations";
                }
            }
            return (attachInitMess, bMessProcessOk, sMsg);
        }

        /// <summary>
        /// Pairs keys with colours by position, for example codes [A, B] give A LightBlue and B
        /// LightGreen. Keys past the ninth get no entry and fall back to the default colour.
        /// Dictionary.Add throws ArgumentException on a repeated code.
        /// </summary>
        private void SetColourDictionnary(System.Collections.Generic.List<string> lstKey)
        {
            System.Collections.Generic.List<Color> lstColor = new System.Collections.Generic.List<Color>();
            //make sue that the no value of the dictionnary will be the same than the value of the cOddLineColor
            lstColor.Add(Color.LightBlue);
            lstColor.Add(Color.LightGreen);
            lstColor.Add(Color.LightPink);
            lstColor.Add(Color.Khaki);
            lstColor.Add(Color.LightSeaGreen);
            lstColor.Add(Color.YellowGreen);
            lstColor.Add(Color.LavenderBlush);
            lstColor.Add(Color.LightGoldenrodYellow);
            lstColor.Add(Color.LightSkyBlue);

            int iSizeLstKey = lstKey.Count;
            int iSizeColor = lstColor.Count;
            // The loop stops at the shorter list, so a short key list uses only the first colours.
            for(int i = 0; i < iSizeColor && i < iSizeLstKey;++i)
            {
                ColorCodePosteDictionnary.Add(lstKey[i], lstColor[i]);
            }
        }

        private Color GetColorForCodePoste(string sCodePst)
        {
            // Default for an empty code, a code missing from the dictionary, or a failed lookup.
            // For example, with only A and B mapped, a row with code C is LightSteelBlue.
            Color cResultColour = Color.LightSteelBlue;
            if(!string.IsNullOrEmpty(sCodePst))
            {
                // ContainsKey has already been checked, so the indexer inside the try normally
                // succeeds, and any exception it throws leaves the default colour.
                if(ColorCodePosteDictionnary.ContainsKey(sCodePst))
                {
                    try
                    {
                        cResultColour = ColorCodePosteDictionnary[sCodePst];
                    }
                    catch (System.Collections.Generic.KeyNotFoundException) { }
                    catch(System.ArgumentNullException) { }
                    catch(System.Exception) { }
                }
            }
            return cResultColour;
        }
        #endregion method
    }
}
