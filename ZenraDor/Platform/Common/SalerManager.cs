/*
 * Handles the link between this client and a saler on the server: reading the current association,
 * listing salers, associating with a code and password, and resetting the association. Each async
 * method runs a synchronous SalerMessageFactory call on a worker task, then checks the factory's
 * SendProcessOk and ErrorMessage before looking at the reply's error and warning flags. Results
 * come back as tuples whose first member encodes the outcome, with a message ready to show.
 * IsSalerAsso is the only state kept here; a successful association or a clean reset reply with
 * code 1 sets it to true, and it raises PropertyChanged when it changes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Runtime.Serialization;

using ZenraDor.Entities.Common.Message;
using ZenraDor.Entities.Saler;
using ZenraDor.Entities.Saler.Message;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.Platform.Common.Manager;
using ZenraDor.Platform.Common.MessageFactory;

namespace ZenraDor.Platform.Common
{
    public class SalerManager : BaseManager, INotifyPropertyChanged
    {
        public SalerManager(IConnectionService connService) : base(connService)
        {
            this.salerMF = new SalerMessageFactory();
            // The factory listens to the connection service's property changes for as long as the
            // service keeps this handler.
            this.mConnectionService.PropertyChanged += this.salerMF.ListenConnectionEvent;
            // Assigns the field rather than the property, so no PropertyChanged is raised during
            // construction.
            this.isSalerAsso = false;
        }


        private SalerMessageFactory salerMF;
        private bool isSalerAsso;

        #region property
        /// <summary>
        /// DataMember marks the property for data-contract serialization; the setter raises
        /// IsSalerAsso only when the value changes, so setting true twice notifies once.
        /// </summary>
        [DataMember]
        public bool IsSalerAsso
        {
            set
            {
                if (isSalerAsso != value)
                {
                    isSalerAsso = value;
                    OnPropertyChanged("IsSalerAsso");
                }
            }
            get
            {
                return isSalerAsso;
            }
        }
        #endregion property

        #region Evenement PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        // This method is called by the Set accessor of each property.
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #region Methodes
        /// <summary>
        /// Returns a code, the saler code and a message: 1 with the saler's code when one is
        /// associated, 2 with -1 as code when the reply carries no saler, 0 on a warning, and -1 on
        /// an error, an empty reply or a failed send, where the saler code stays empty.
        /// </summary>
        public async Task<(int, string, string)> GetSalerAssociated()
        {
            int iResult = -1;
            SalerGetMessage getMessage = null;
            string sMsg = string.Empty;
            string sSalerCode = string.Empty;

            
            getMessage = await Task.Run(this.salerMF.GetSalerAssociated);
            if (this.salerMF.SendProcessOk)
            {
                if (getMessage != null)
                {
                    // Warnings are checked ahead of errors in this method, so a reply flagged with
                    // both yields 0 and the warning text; only an error without a warning reaches
                    // the last branch.
                    if (!getMessage.HasError && !getMessage.HasWarning)
                    {
                        if (getMessage.saler != null)
                        {
                            sSalerCode = getMessage.saler.Code;
                            iResult = 1;
                        }
                        else
                        {
                            iResult = 2;
                            sSalerCode = "-1";
                        }
                        sMsg = getMessage.Message; 
                    }
                    else if (getMessage.HasWarning)
                    {
                        if (getMessage.ReturnedWarning.HasMessage)
                        {
                            sMsg = getMessage.ReturnedWarning.Message + ". Code Erreur : " + getMessage.ReturnedWarning.Code;
                        }
                        else
                        {
                            sMsg = "Erreur retourné par Ellevik. Code Erreur : + " + getMessage.ReturnedWarning.Code;
                        }
                        iResult = 0;
                    }
                    else if (getMessage.HasError)
                    {
                        // iResult is left at -1, so an error reply returns -1 with an empty saler
                        // code.
                        if (getMessage.ReturnedError.HasErrorMessage)
                        {
                            sMsg = getMessage.ReturnedError.Message + ". Code Erreur : " + getMessage.ReturnedError.Code;
                        }
                        else
                        {
                            sMsg = "Erreur retourné par Ellevik. Code Erreur : + " + getMessage.ReturnedError.Code;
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
                // When the send failed, the factory's own error text is preferred, with a generic
                // send/receive message as fallback; every method in this class ends with this
                // pattern.
                if (!string.IsNullOrEmpty(salerMF.ErrorMessage))
                {
                    sMsg = salerMF.ErrorMessage;
                }
                else
                {
                    sMsg = "Une erreur s'est produite durant le processus d'envoie/reception";
                }
            }
            return (iResult, sSalerCode, sMsg);
        }

        /// <summary>
        /// Succeeds whenever the reply has no error, warnings included; the list is the reply's
        /// lSalers reference as received, and null on any failure.
        /// </summary>
        public async Task<(bool, List<SalerEntity>, string)> GetLstSaler()
        {
            bool bResult = false;
            SalerGetMessage getMessage = null;
            List<SalerEntity> listSalers = null;
            string sMsg = string.Empty;


            getMessage = await Task.Run(this.salerMF.GetLstSaler);
            if (this.salerMF.SendProcessOk)
            {
                if (getMessage != null)
                {
                    if (!getMessage.HasError)
                    {
                        bResult = true;
                        listSalers = getMessage.lSalers;
                        sMsg = getMessage.Message;
                    }
                    else if (getMessage.ReturnedError.HasErrorMessage)
                    {
                        sMsg = getMessage.ReturnedError.Message + ". Code Erreur : " + getMessage.ReturnedError.Code;
                    }
                    else
                    {
                        sMsg = "Erreur retourné par Ellevik. Code Erreur : + " + getMessage.ReturnedError.Code;
                    }
                }
                else
                {
                    sMsg = "La demande à Ellevik s'est bien déroulée mais il n'a renvoyé aucune information";
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(salerMF.ErrorMessage))
                {
                    sMsg = salerMF.ErrorMessage;
                }
                else
                {
                    sMsg = "Une erreur s'est produite durant le processus d'envoie/reception";
                }
            }
            return (bResult, listSalers, sMsg);
        }

        public async Task<(bool, string)> SetAssoToSaler(string sCode, string sPwd)
        {
            bool bResult = false;
            SalerGetMessage getMessage = null;
            string sMsg = string.Empty;


            // The code and password go to the factory unchanged; the reply's warning flag is not
            // examined here, so a warning reply without an error still counts as success.
            getMessage = await Task.Run(() => this.salerMF.SetAssoToSaler(sCode, sPwd));
            if (this.salerMF.SendProcessOk)
            {
                if (getMessage != null)
                {
                    if (!getMessage.HasError)
                    {
                        // Setting the property, not the field, notifies listeners of IsSalerAsso
                        // if the client was not already associated.
                        this.IsSalerAsso = true;
                        bResult = true;
                        sMsg = getMessage.Message;
                    }
                    else if (getMessage.ReturnedError.HasErrorMessage)
                    {
                        sMsg = getMessage.ReturnedError.Message + ". Code Erreur : " + getMessage.ReturnedError.Code;
                    }
                    else
                    {
                        sMsg = "Erreur retourné par Ellevik. Code Erreur : + " + getMessage.ReturnedError.Code;
                    }
                }
                else
                {
                    sMsg = "La demande à Ellevik s'est bien déroulée mais il n'a renvoyé aucune information";
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(salerMF.ErrorMessage))
                {
                    sMsg = salerMF.ErrorMessage;
                }
                else
                {
                    sMsg = "Une erreur s'est produite durant le processus d'envoie/reception";
                }
            }

            return (bResult, sMsg);
        }

        /// <summary>
        /// Returns the reply's ResultCode on a clean reply, 0 on a warning, -2 on an error reply or
        /// when no reply object came back, and -1 when the send failed.
        /// </summary>
        public async Task<(int, string)> ResetAssoToSaler()
        {
            int iRetour = -1;
            SalerGetMessage getMessage = null;
            string sMsg = string.Empty;


            getMessage = await Task.Run(() => this.salerMF.ResetAssoToSaler());
            if (this.salerMF.SendProcessOk)
            {
                if (getMessage != null)
                {
                    // The server code is taken first and then overwritten in the warning and error
                    // branches, so it survives only when the reply has neither flag.
                    iRetour = getMessage.ResultCode;
                    if (!getMessage.HasError && !getMessage.HasWarning)
                    {
                        // Only a clean reply with ResultCode 1 touches IsSalerAsso, setting it to
                        // true; other codes leave it unchanged.
                        if (getMessage.ResultCode == 1)
                        {
                            this.IsSalerAsso = true;
                        }
                        sMsg = getMessage.Message;
                    }
                    else if(getMessage.HasWarning)
                    {
                        if (getMessage.ReturnedWarning.HasMessage)
                        {
                            sMsg = getMessage.ReturnedWarning.Message + ". Code warning : " + getMessage.ReturnedWarning.Code;
                        }
                        else
                        {
                            sMsg = "Warning retourné par Ellevik. Code Erreur : + " + getMessage.ReturnedWarning.Code;
                        }
                        iRetour = 0;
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
                        iRetour = -2;
                    }
                }
                else
                {
                    sMsg = "La demande à Ellevik s'est bien déroulée mais il n'a renvoyé aucune information";
                    // An empty reply is grouped with server errors at -2, keeping -1 for a failed
                    // send below.
                    iRetour = -2;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(salerMF.ErrorMessage))
                {
                    sMsg = salerMF.ErrorMessage;
                }
                else
                {
                    sMsg = "Une erreur s'est produite durant le processus d'envoie/reception";
                }
                iRetour = -1;
            }

            return (iRetour, sMsg);
        }
        #endregion
    }
}
