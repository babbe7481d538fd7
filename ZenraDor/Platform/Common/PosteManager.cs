/*
 * Manages the association of this client with a poste: it asks the server either to associate it
 * or to list candidate postes, records the associated code and label, and serves the list to an
 * entity selector. TryAssoOrGtLstAsync and SetAssoAsync run synchronous PosteMessageFactory calls
 * on a worker task, then read the factory's SendProcessOk and ErrorMessage to tell a failed send
 * from a server reply. A returned list is stored through SetCollectionEntity; the selector then
 * calls SetSelectedEntity, which runs SetAssoAsync with the chosen code and shows the outcome. A
 * successful association updates CodePoste and LabelPoste and raises PosteInformation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.ComponentModel;

using ZenraDor.Entities.Common.Message;
using ZenraDor.Entities.Poste;
using ZenraDor.Entities.Poste.Message;
using ZenraDor.Entities.AttachEmptyPack;
using ZenraDor.Entities.AttachEmptyPackDetail;
using ZenraDor.Entities.Saler.Message;
using ZenraDor.Entities.Common;
using ZenraDor.Platform.Common.Manager;
using ZenraDor.ViewModels.ListEntitySelectorInterfaces;
using Plugin.Settings;
using Acr.UserDialogs;
using ZenraDor.Helpers;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.ViewModels;
using ZenraDor.Platform.Common.MessageFactory;

namespace ZenraDor.Platform.Common
{
    public class PosteManager : BaseManager, IListEntitySelectorClient, INotifyPropertyChanged
    {
        public PosteManager(IConnectionService connService) : base(connService)
        {
            this.mMessFact = new PosteMessageFactory();
            // Subscribes the factory to the connection service's property changes, so the factory
            // hears connection events for as long as the service holds this handler.
            this.mConnectionService.PropertyChanged += mMessFact.ListenConnectionEvent;
        }

        #region Propriétés

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public string CodePoste
        {
            get;
            set;
        }
        public string LabelPoste
        {
            get;
            set;
        }

        /// <summary>
        /// The change flag is computed before the properties are overwritten, because afterwards
        /// both comparisons would be equal; PosteInformation is raised only when the code or the
        /// label differs, so reassociating with the same poste raises nothing.
        /// </summary>
        private void SetPosteInformation(in string sCodePst, in string sLabelPoste)
        {
            bool aChangeInfoPoste = false;
            if (CodePoste != sCodePst || LabelPoste != sLabelPoste)
            {
                aChangeInfoPoste = true;
            }

            this.CodePoste = sCodePst;
            this.LabelPoste = sLabelPoste;

            if (aChangeInfoPoste)
            {
                OnPropertyChanged("PosteInformation");
            }
        }

        #endregion

        #region Méthodes
        private PosteMessageFactory mMessFact;

        /// <summary>
        /// Returns List when the server sent more than one poste to choose from, Associated when it
        /// reports an existing association, and Warning or Error otherwise, paired with the message
        /// to show.
        /// </summary>
        public async Task<(enumPosteState, string)> TryAssoOrGtLstAsync()
        {
            int iCodeResult = 0;
            enumPosteState ePstState = enumPosteState.Error;
            PosteGetMessage getMessage = null;
            string sMsg = string.Empty;


            getMessage = await Task.Run(mMessFact.TryAssoOrGtLst);
            if (this.mMessFact.SendProcessOk)
            {
                iCodeResult = this.ChekMessageConformity(getMessage, out sMsg);
                // Codes at or above AllOk count as success. A code equal to AllOk with more than
                // one poste yields the list, and a code of 11 yields the association; any other
                // success code, including AllOk with one poste or none, leaves the state at its
                // initial Error.
                if (iCodeResult >= (int)ReturnCodeEnum.AllOk)
                {
                    if (iCodeResult == (int)ReturnCodeEnum.AllOk && getMessage.lPostes != null && getMessage.lPostes.Count > 1)
                    {
                        // On converti la list postes dans la list d'Entities
                        List<BaseEntity> lPosteEntities = new List<BaseEntity>();
                        foreach (PosteEntity pst in getMessage.lPostes)
                        {
                            // Joins code and label, e.g. code 12 and label Accueil give 12 :
                            // Accueil.
                            pst.NameEntity = pst.Code + " : " + pst.Label;
                            lPosteEntities.Add(pst);
                        }

                        this.SetCollectionEntity(lPosteEntities);
                        ePstState = enumPosteState.Liste;
                    }
                    else if (iCodeResult == 11)
                    {
                        // Stores the code and label the server reports as already associated,
                        // raising PosteInformation if they differ from the current ones.
                        this.SetPosteInformation(getMessage.CodePosteAssociated, getMessage.LabelPosteAssociated);
                        ePstState = enumPosteState.Associated;
                    }
                }
                else
                {
                    // Below AllOk, a non-negative code is a warning and a negative one an error;
                    // sMsg already holds the text set by ChekMessageConformity.
                    if (iCodeResult >= 0)
                    {
                        ePstState = enumPosteState.Warning;
                    }
                    else
                    {
                        ePstState = enumPosteState.Error;
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(mMessFact.ErrorMessage))
                {
                    sMsg = mMessFact.ErrorMessage;
                }
                else
                {
                    sMsg = "Une erreur s'est produite durant le processus d'envoie/reception";
                }
                
                ePstState = enumPosteState.Error;
            }
            return (ePstState, sMsg);
        }


        /// <summary>
        /// Returns true only when the reply has neither error nor warning; the message is the
        /// server's text on success, and otherwise is built from the error or warning and its code.
        /// </summary>
        public async Task<(bool, string)> SetAssoAsync(string sCode)
        {
            bool bResult = false;
            PosteGetMessage getMessage = null;
            string sMsg = string.Empty;

            getMessage = await Task.Run(() => this.mMessFact.SetAssoPocketToPoste(sCode));
            if (this.mMessFact.SendProcessOk)
            {
                if (getMessage != null)
                {
                    // The error branch is tested before the warning branch, so a reply flagged
                    // with both reports the error; e.g. message Refus and code 7 become Refus.
                    // Code Erreur : 7.
                    if (!getMessage.HasError && !getMessage.HasWarning)
                    {
                        // Records the code that was sent, not one read back, together with the
                        // label the server returned.
                        this.SetPosteInformation(sCode, getMessage.LabelPosteAssociated);
                        bResult = true;
                        sMsg = getMessage.Message;
                    }
                    else if (getMessage.HasError)
                    {
                        if (getMessage.ReturnedError.HasErrorMessage)
                        {
                            sMsg = getMessage.ReturnedError.Message + ". Code Erreur : " + getMessage.ReturnedError.Code;
                        }
                        else
                        {
                            sMsg = "Erreur retourné par Ellevik. Code Erreur : + " + getMessage.ReturnedError.Code;
                        }

                    }
                    else if (getMessage.HasWarning)
                    {
                        if (getMessage.ReturnedWarning.HasMessage)
                        {
                            sMsg = getMessage.ReturnedWarning.Message + ". Code Warning : " + getMessage.ReturnedWarning.Code;
                        }
                        else
                        {
                            sMsg = "Warning retourné par Ellevik. Code Warning : + " + getMessage.ReturnedWarning.Code;
                        }
                    }
                }
                else
                {
                    sMsg = "La demande à Ellevik s'est bien déroulée mais il n'a renvoyé aucune information";
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(mMessFact.ErrorMessage))
                {
                    sMsg = mMessFact.ErrorMessage;
                }
                else
                {
                    sMsg = "Une erreur s'est produite durant le processus d'envoie/reception";
                }

            }

            return (bResult, sMsg);
        }
        #endregion












        #region Gestion de la selection de l'entity (IListEntitySelectorClient)
        private List<BaseEntity> collectionEntityToChooseFrom;
        public List<BaseEntity> GetCollectionEntity()
        {
            return collectionEntityToChooseFrom;
        }
        /// <summary>
        /// A list already held is emptied in place before being replaced, so anyone still holding
        /// the previous list from GetCollectionEntity sees it empty; the stored reference then
        /// becomes the caller's list itself, not a copy.
        /// </summary>
        public void SetCollectionEntity(List<BaseEntity> collectionEntity)
        {
            if (collectionEntityToChooseFrom != null)
                collectionEntityToChooseFrom.Clear();
            else
                collectionEntityToChooseFrom = new List<BaseEntity>();

            this.collectionEntityToChooseFrom = collectionEntity;
        }
        /// <summary>
        /// Does nothing for a null selection; a selection that is not a PosteEntity or has no code
        /// only shows an error toaster.
        /// </summary>
        public async Task SetSelectedEntity(BaseEntity selectedEntity)
        {
            PosteEntity pstEntity = null;
            string sMsg = string.Empty;
            (bool bResult, string sMessage) result = (false, string.Empty);

            if (selectedEntity != null)
            {
                pstEntity = selectedEntity as PosteEntity;
                if(pstEntity != null && !string.IsNullOrEmpty(pstEntity.Code))
                {
                    // The loading overlay covers the association round trip and is hidden once
                    // SetAssoAsync returns, before any toaster appears.
                    Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Association en cours ...");
                    result = await this.SetAssoAsync(pstEntity.Code);
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    if (result.bResult)
                    {
                        // Prefers the server's message and falls back to a text naming the poste
                        // code when it is empty; the failure branch below follows the same rule.
                        if(!string.IsNullOrEmpty(result.sMessage))
                        {
                            BaseViewModel.DisplayInfoToaster(result.sMessage);
                        }
                        else
                        {
                            BaseViewModel.DisplayInfoToaster("Le pocket est associé avec le poste code : " + pstEntity.Code);
                        }
                    }
                    else
                    {
                        if(!string.IsNullOrEmpty(result.sMessage))
                        {
                            BaseViewModel.DisplayErrorToaster(result.sMessage);
                        }
                        else
                        {
                            BaseViewModel.DisplayErrorToaster("Le pocket n'est PAS associé avec le poste code : " + pstEntity.Code);
                        }
                    }
                }
                else
                {
                    BaseViewModel.DisplayErrorToaster("Impossible d'utiliser l'objet séléctionner");
                }
            }
        }
        #endregion


    }
}
