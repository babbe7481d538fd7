/*
 * Keeps one shared connection to an Ellevik server for the whole app: whether it is connected, the
 * association data that ties this station to a store, and the last server address and store, which
 * are saved in Helpers.Settings. Each network method makes a NetworkMessageFactory for one address
 * and runs its request on the thread pool with Task.Run. It then takes the static threadLock,
 * checks SendProcessOk and the reply's conformity, updates the shared state and returns a tuple
 * with a prefixed message. Changes are raised through PropertyChanged. ListenPosteEvent copies
 * station code and label changes from a PosteManager into the association data.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System;

using ZenraDor.Entities.Common;
using ZenraDor.Entities.NetworkParameter;
using ZenraDor.Entities.NetworkParameters.Message;
using ZenraDor.Entities.NetworkParameters;
using ZenraDor.Entities.Magasin;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.Platform.Common.MessageFactory;
using ZenraDor.Helpers;
using ZenraDor.ViewModels;

namespace ZenraDor.Platform.Common
{
    /// <summary>
    /// Sealed with a private constructor, so GetInstance is the only way to get an object; every
    /// caller shares the same connected flag and association data.
    /// </summary>
    public sealed class EllevikConnection : IEllevikConnection, IConnectionManager, IConnectionHelper, IConnectionService, INotifyPropertyChanged
    {
        /// <summary>
        /// Static lock used both to create the singleton and to guard the connected flag and
        /// association updates; since there is one instance, it acts as that instance's state lock.
        /// </summary>
        private static readonly object threadLock = new object();
        /// <summary>
        /// Created lazily by GetInstance and never reset, so it lives for the whole process.
        /// </summary>
        private static EllevikConnection instance = null;

        public event PropertyChangedEventHandler PropertyChanged;

        #region singleton management
        /// <summary>
        /// Raises PropertyChanged with the name as given; listeners must match these exact strings
        /// ("isConnected", "InfoAssociation", "AddrServeur", "PstInformation"), which do not always
        /// match a member name.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A new instance starts disconnected, with no association and its own NetworkService; a
        /// caller may swap networkService later through its public setter.
        /// </summary>
        private EllevikConnection()
        {
            this.boolIsConnected = false;
            this.InfoAssociation = null;
            this.networkService = new NetworkService();
        }

        /// <summary>
        /// Double-checked locking: the first test skips the lock once the instance exists, and the
        /// second test inside the lock stops two threads that both saw null from each creating one.
        /// </summary>
        public static EllevikConnection GetInstance()
        {
            if(EllevikConnection.instance == null)
            {
                lock (EllevikConnection.threadLock)
                {
                    if (EllevikConnection.instance == null)
                        EllevikConnection.instance = new EllevikConnection();
                }
            }
            return EllevikConnection.instance;
        }
        #endregion

        /// <summary>
        /// Read and written only through IsConnected and setIsConnected, except in
        /// TryConnectionToAsync, which reads it directly while already holding threadLock.
        /// </summary>
        private bool boolIsConnected;
        public INetworkService networkService { get; set; }
        /// <summary>
        /// Null means no association is known; IsUpdateAssociationDataNeeded relies on that, and
        /// the failure paths of the connection methods set it back to null.
        /// </summary>
        public ServerAssociationData InfoAssociation { get; set; }

        #region Connection State management
        /// <summary>
        /// Takes threadLock so a reader sees the value last written by setIsConnected.
        /// </summary>
        public bool IsConnected()
        {
            lock (threadLock)
            {
                return this.boolIsConnected;
            }
        }

        /// <summary>
        /// Called from inside methods that already hold threadLock; C# locks are re-entrant on the
        /// same thread, so taking it again here does not deadlock.
        /// </summary>
        private void setIsConnected(bool bIsConnected)
        {
            lock (threadLock)
            {
                this.boolIsConnected = bIsConnected;
                // The event is raised while the lock is still held, so handlers run on the calling
                // thread before the lock is released.
                OnPropertyChanged("isConnected");
            }
        }

        /// <summary>
        /// Met à jour les informations d'association du poste sur le serveur
        /// </summary>
        private void UpdateAssociatonData(in ConnectionGetMessage connMessage)
        {
            // Copies the four fields into the existing object instead of replacing it, so holders
            // of the same reference see the new values; the callers in this class only call it
            // when AssociationData is non-null, so data already held is kept when a reply leaves
            // it out.
            lock (threadLock)
            {
                if (connMessage.AssociationData != null)
                {
                    if (this.InfoAssociation == null)
                    {
                        this.InfoAssociation = new ServerAssociationData();
                    }

                    this.InfoAssociation.Centrale = connMessage.AssociationData.Centrale;
                    this.InfoAssociation.CodeDeviceServer = connMessage.AssociationData.CodeDeviceServer;
                    this.InfoAssociation.CodePoste = connMessage.AssociationData.CodePoste;
                    this.InfoAssociation.LabelPoste = connMessage.AssociationData.LabelPoste;
                }
                else
                {
                    // A reply without association data clears what was held, which makes
                    // IsUpdateAssociationDataNeeded true again.
                    this.InfoAssociation = null;
                }

                OnPropertyChanged("InfoAssociation");
            }
        }
        #endregion

        #region EllevikConnection members

        #region informations accessors
        /// <summary>
        /// Builds a one-line summary from saved settings, with the store label taking priority over
        /// the station name. Example: label empty, name "P1", address "H" gives "Nom P1 à l'adresse
        /// ip H"; with only the address it gives "Serveur H"; with nothing saved it returns an
        /// empty string.
        /// </summary>
        public string GetInfo()
        {
            string sInfo = string.Empty;

            if (string.IsNullOrEmpty(Helpers.Settings.LibelleDernierMag))
            {
                if (!string.IsNullOrEmpty(Helpers.Settings.NomDernierPoste))
                {
                    sInfo = string.Format("Nom {0} ", Helpers.Settings.NomDernierPoste);
                }
            }
            else
            {
                sInfo = string.Format("Magasin {0} ", Helpers.Settings.LibelleDernierMag);
            }

            // The address is appended when some text already exists; otherwise it becomes the
            // whole text with the "Serveur" prefix.
            if(!string.IsNullOrEmpty(Helpers.Settings.IpDernierPoste))
            {
                if (!string.IsNullOrEmpty(sInfo))
                {
                    sInfo += string.Format("à l'adresse ip {0}", Helpers.Settings.IpDernierPoste);
                }
                else
                {
                    sInfo = string.Format("Serveur {0}", Helpers.Settings.IpDernierPoste);
                }
            }

            return sInfo;
        }

        public string GetPosteInfo()
        {
            string sInfo = string.Empty;

            // One non-empty field is enough, so code "C" with an empty label gives "Poste C : ";
            // with no association, or both fields empty, the result is empty.
            if(this.InfoAssociation != null && ((!string.IsNullOrEmpty(this.InfoAssociation.CodePoste)) || (!string.IsNullOrEmpty(this.InfoAssociation.LabelPoste))))
            {
                sInfo = "Poste " + this.InfoAssociation.CodePoste + " : " + this.InfoAssociation.LabelPoste;
            }
            else
            {
                sInfo = string.Empty;
            }

            return sInfo;
        }

        /// <summary>
        /// Returns the saved store label, the same value as GetLastMag.
        /// </summary>
        public string GetLastName()
        {
            return Helpers.Settings.LibelleDernierMag;
        }

        public string GetLastAddr()
        {
            return Helpers.Settings.IpDernierPoste;
        }

        /// <summary>
        /// Writes the setting and raises "AddrServeur" only when the value really changes, so
        /// reconnecting to the same address raises no event.
        /// </summary>
        public void SetLastAddr(in string sAddr)
        {
            if (Helpers.Settings.IpDernierPoste != sAddr)
            {
                Helpers.Settings.IpDernierPoste = sAddr;

                OnPropertyChanged("AddrServeur");
            }
        }

        public string GetLastMag()
        {
            return Helpers.Settings.LibelleDernierMag;
        }

        public string GetLastCodeMag()
        {
            return Helpers.Settings.CodeDernierMag;
        }

        public string GetServerId()
        {
            return Helpers.Settings.EllevikServerId;
        }

        public INetworkService GetNetworkServiceInterface()
        {
            return this.networkService;
        }

        /// <summary>
        /// Retourne la centrale du serveur
        /// </summary>
        public enumCentraleMagasin GetCenraleMagasin()
        {
            // Defaults to enumCentraleMagasin.None while no association is held; otherwise it maps
            // the Centrale value through CentraleMagasin.GetCentraleMagasin.
            enumCentraleMagasin eCentraleMagasinRetour = enumCentraleMagasin.None;

            if (this.InfoAssociation != null)
            {
                eCentraleMagasinRetour = CentraleMagasin.GetCentraleMagasin(this.InfoAssociation.Centrale);
            }

            return eCentraleMagasinRetour;
        }

        /// <summary>
        /// Retourne le code du device côté serveur
        /// </summary>
        public string GetServerDeviceCode()
        {
            // Returns an empty string, not null, when no association is held; it may still be null
            // if the association's own field is null.
            string sCodeRetour = string.Empty;            
            if (this.InfoAssociation != null)
            {
                sCodeRetour = this.InfoAssociation.CodeDeviceServer;
            }

            return sCodeRetour;
        }

        /// <summary>
        /// Retourne le code du poste
        /// </summary>
        public string GetCodePoste()
        {
            string sCodeRetour = string.Empty;
            if(this.InfoAssociation != null)
            {
                sCodeRetour = this.InfoAssociation.CodePoste;
            }

            return sCodeRetour;
        }

        /// <summary>
        /// Does nothing when no association exists, does not take threadLock and raises no event,
        /// unlike SetPstCodeLabel.
        /// </summary>
        public void SetCodePoste(string sCode)
        {
            if(this.InfoAssociation != null)
            {
                this.InfoAssociation.CodePoste = sCode;
            }
        }

        /// <summary>
        /// Retourne le libellé du poste
        /// </summary>
        public string GetLabelPoste()
        {
            string sLabelRetour = string.Empty;
            if (this.InfoAssociation != null)
            {
                sLabelRetour = this.InfoAssociation.LabelPoste;
            }

            return sLabelRetour;
        }

        public void SetLabelPoste(string sLabel)
        {
            if (this.InfoAssociation != null)
            {
                this.InfoAssociation.LabelPoste = sLabel;
            }
        }

        /// <summary>
        /// Set une combinaison de code et label de poste
        /// </summary>
        private void SetPstCodeLabel(in string sCode, in string sLabel)
        {
            // Raises "PstInformation" only when an association exists to update; with none, the
            // call is silently dropped.
            if(this.InfoAssociation != null)
            {
                this.InfoAssociation.CodePoste = sCode;
                this.InfoAssociation.LabelPoste = sLabel;
                OnPropertyChanged("PstInformation");
            }
        }

        /// <summary>
        /// Verifie si la mise à jour des informations d'associations du poste est necessaire
        /// </summary>
        private bool IsUpdateAssociationDataNeeded()
        {
            // Passed as the flag to SendDirectConnectionMessage and SendAssociationToMag, so it is
            // true only while no association data is held.
            return (this.InfoAssociation == null);
        }
        #endregion

        #region server connection

        /// <summary>
        /// Asks the last saved server whether the store can be changed and modifies no state.
        /// isCallEllevikOK is true only when the send succeeded, the reply was conform and it
        /// carried connInfos; isChanged is then the server's IsMagChangeable value.
        /// </summary>
        public async Task<(bool isCallEllevikOK, bool isChanged, string message)> IsConnectionChangeableAsync()
        {
            NetworkMessageFactory msgFactory = new NetworkMessageFactory(this.GetLastAddr());
            // The blocking exchange runs on the thread pool so the caller's thread is not held;
            // the lock is taken only after the await, because await is not allowed inside a lock
            // block.
            ConnectionGetMessage msgConnection = await Task.Run(msgFactory.IsMagChangeable);

            lock (threadLock)
            {
                bool bIsChangeableRet = false;
                bool bSuccesFull = false;
                string sMsgReturned = string.Empty;

                if (msgFactory.SendProcessOk == true)
                {
                    // When the reply is not conform, sMsgReturned already holds the error text
                    // from CheckMessageConformity and success stays false.
                    if (CheckMessageConformity(msgConnection, out sMsgReturned))
                    {
                        if (msgConnection.connInfos != null)
                        {
                            bIsChangeableRet = msgConnection.connInfos.IsMagChangeable;
                            bSuccesFull = true;
                        }
                        else
                        {
                            sMsgReturned = "Il n'y a aucune informations retourné par Ellevik !";
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(msgFactory.ErrorMessage))
                    {
                        sMsgReturned = msgFactory.ErrorMessage;
                    }
                    else
                    {
                        sMsgReturned = "Une erreur s'est produite durant le processus d'envoie/reception";
                    }
                }

                if (!string.IsNullOrEmpty(sMsgReturned))
                {
                    // Only error texts get the prefix; a successful call returns an empty message.
                    sMsgReturned = sMsgReturned.Insert(0, "Changement mag : ");
                }

                return (bSuccesFull, bIsChangeableRet, sMsgReturned);
            }
        }

        /// <summary>
        /// Try to connect to ellevik server on the sServeur ip address
        /// </summary>
        /// <param name="sServeur">Ip address of ellevik server to connect with</param>
        /// <returns>A tuple (true/false + msg) : true if connection sucess, false otherwise ; msg = Msg if connection failed</returns>
        public async Task<(bool isConnectionOk, String sMsgReturned)> TryConnectionToAsync(string sServeur)
        {
            NetworkMessageFactory msgFactory = new NetworkMessageFactory(sServeur);
            // The association data is requested based on whether none is held yet, evaluated on
            // the worker thread when the task runs.
            ConnectionGetMessage msgConnection = await Task.Run(() => { return msgFactory.SendDirectConnectionMessage(IsUpdateAssociationDataNeeded()); });

            // Every outcome below updates the connected flag and association under one lock, so
            // IsConnected and InfoAssociation are never seen half-updated by another locked
            // caller.
            lock (threadLock)
            {
                string sMsgReturned = string.Empty;

                if (msgFactory.SendProcessOk == true)
                {
                    if (CheckMessageConformity(msgConnection, out sMsgReturned))
                    {
                        // The address is saved only after a conform reply, so a failed attempt
                        // keeps the previous last address for TryConnectionToPreviousAsync.
                        this.SetLastAddr(in sServeur);

                        // Association data held from an earlier connection is kept when the reply
                        // carries none.
                        if (msgConnection.AssociationData != null)
                        {
                            UpdateAssociatonData(in msgConnection);
                        }

                        this.setIsConnected(true);
                    }
                    else
                    {
                        // A server-reported error is treated like a transport failure:
                        // disconnected, and the association is dropped so the next attempt asks
                        // for it again.
                        this.setIsConnected(false);
                        this.InfoAssociation = null;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(msgFactory.ErrorMessage))
                    {
                        sMsgReturned = msgFactory.ErrorMessage;
                    }
                    else
                    {
                        sMsgReturned = "Une erreur s'est produite durant le processus d'envoie/reception";
                    }

                    this.setIsConnected(false);
                    this.InfoAssociation = null;
                }

                if (!string.IsNullOrEmpty(sMsgReturned))
                {
                    sMsgReturned = sMsgReturned.Insert(0, "Connexion " + sServeur + " : ");
                }
                // On success the message is empty; on failure it is prefixed with the address, for
                // example "Connexion H : " followed by the error.
                return (this.boolIsConnected, sMsgReturned);
            }
        }

        /// <summary>
        /// Queries one address for its server information without touching the connection state;
        /// the entity is null whenever the message is not empty.
        /// </summary>
        public async Task<(BaseEntity beServeurInfo, string sMsgReturned)> GetServerInfo(string sDestination)
        {
            NetworkMessageFactory msgFactory = new NetworkMessageFactory(sDestination);
            ConnectionGetMessage msgConnection = await Task.Run(msgFactory.GetServerInformations);

            lock (threadLock)
            {
                string sMsg = string.Empty;
                ConnectionEntity beSiServeurInfo = null;

                if (msgFactory.SendProcessOk == true)
                {
                    if (CheckMessageConformity(msgConnection, out sMsg))
                    {
                        if (msgConnection.connInfos != null)
                        {
                            // Stores the queried address on the returned entity's
                            // ServerInformations.
                            msgConnection.connInfos.ServerInformations.IpAddress = sDestination;
                            beSiServeurInfo = msgConnection.connInfos;
                        }
                        else
                        {
                            sMsg = "Il n'y a aucune informations retourné par Ellevik !";
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(msgFactory.ErrorMessage))
                    {
                        sMsg = msgFactory.ErrorMessage;
                    }
                    else
                    {
                        sMsg = "Une erreur s'est produite durant le processus d'envoie/reception";
                    }
                }

                if (!string.IsNullOrEmpty(sMsg))
                {
                    sMsg = sMsg.Insert(0, "Récupération infos " + sDestination + " : ");
                }

                return (beSiServeurInfo, sMsg);
            }
        }

        /// <summary>
        /// Fetches the store list from one address; the list is non-null only when it holds at
        /// least one store.
        /// </summary>
        public async Task<(List<MagasinEntity> lstMagasin, string sMsgReturned)> GetLstMagasinAsync(string sServeur)
        {
            NetworkMessageFactory msgFactory = new NetworkMessageFactory(sServeur);
            ConnectionGetMessage msgConnection = await Task.Run(msgFactory.GetLstMag);
            lock (threadLock)
            {
                string sMsg = string.Empty;
                List<MagasinEntity> lstMagRetour = null;

                if (msgFactory.SendProcessOk == true)
                {
                    if (CheckMessageConformity(msgConnection, out sMsg))
                    {
                        // An empty list is handled like a missing one: the result is null with the
                        // "no information" message, so callers only need to check for null.
                        if (msgConnection.connInfos != null && msgConnection.connInfos.LstMag != null && msgConnection.connInfos.LstMag.Count > 0)
                        {
                            lstMagRetour = msgConnection.connInfos.LstMag;
                        }
                        else
                        {
                            sMsg = "Il n'y a aucune informations retourné par Ellevik !";
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(msgFactory.ErrorMessage))
                    {
                        sMsg = msgFactory.ErrorMessage;
                    }
                    else
                    {
                        sMsg = "Une erreur s'est produite durant le processus d'envoie/reception";
                    }
                }

                if (!string.IsNullOrEmpty(sMsg))
                {
                    sMsg = sMsg.Insert(0, "Récupération mag : ");
                }

                return (lstMagRetour, sMsg);
            }
        }

        /// <summary>
        /// Associates this station with the store chosen in siServeurInfo and, on success, saves
        /// the address, store label and store code and marks the connection as up.
        /// </summary>
        public async Task<(enumAssoServeurState, string sMsgReturned)> SetAssociationToMagAsync(ServerInfo siServeurInfo)
        {
            NetworkMessageFactory msgFactory = new NetworkMessageFactory(siServeurInfo.IpAddress);
            ConnectionGetMessage msgConnection = await Task.Run(() => { return msgFactory.SendAssociationToMag(siServeurInfo.SelectedMagasin.Code, IsUpdateAssociationDataNeeded()); });

            lock (threadLock)
            {
                string sMsgReturned = string.Empty;
                enumAssoServeurState isAssociatedState = enumAssoServeurState.Error;

                if (msgFactory.SendProcessOk == true)
                {
                    if (CheckMessageConformity(msgConnection, out sMsgReturned))
                    {
                        string sIp = siServeurInfo.IpAddress;

                        // The settings are written before the association data and connected flag,
                        // so the "AddrServeur" handlers run before "InfoAssociation" and
                        // "isConnected" are raised.
                        SetLastAddr(in sIp);
                        Helpers.Settings.LibelleDernierMag = siServeurInfo.SelectedMagasin.Libelle;
                        Helpers.Settings.CodeDernierMag = siServeurInfo.SelectedMagasin.Code;

                        if (msgConnection.AssociationData != null)
                        {
                            UpdateAssociatonData(msgConnection);
                        }

                        setIsConnected(true);

                        // The exact string "1" means the station is not allowed; the connection
                        // still counts as made, but the state returned is PstNotAllowed instead of
                        // Succes.
                        if (!string.IsNullOrEmpty(msgConnection.IsPstNotAllowed) && msgConnection.IsPstNotAllowed == "1")
                        {
                            isAssociatedState = enumAssoServeurState.PstNotAllowed;
                        }
                        else
                        {
                            isAssociatedState = enumAssoServeurState.Succes;
                        }

                        // On success the server's own message is returned, prefixed with the store
                        // label, so a non-empty message does not by itself mean failure here.
                        sMsgReturned = msgConnection.Message;
                    }
                    else
                    {
                        this.setIsConnected(false);
                        this.InfoAssociation = null;

                        isAssociatedState = enumAssoServeurState.Error;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(msgFactory.ErrorMessage))
                    {
                        sMsgReturned = msgFactory.ErrorMessage;
                    }
                    else
                    {
                        sMsgReturned = "Une erreur s'est produite durant le processus d'envoie/reception";
                    }

                    // On transport failure, as on a non-conform reply, the method disconnects and
                    // drops the association and returns Error.
                    this.setIsConnected(false);
                    this.InfoAssociation = null;
                    isAssociatedState = enumAssoServeurState.Error;
                }

                if (!string.IsNullOrEmpty(sMsgReturned))
                {
                    sMsgReturned = sMsgReturned.Insert(0, "Association magasin " + siServeurInfo.SelectedMagasin.Libelle + " : ");
                }

                return (isAssociatedState, sMsgReturned);
            }
        }

        /// <summary>
        /// Asks the address whether it is the server this station knows. isSameServer is false on
        /// failure too, so the message must be checked to tell an error from a real change.
        /// </summary>
        public async Task<(bool isSameServer, string sMsgReturned)> IsSameServer(string sServer)
        {
            NetworkMessageFactory msgFactory = new NetworkMessageFactory(sServer);
            ConnectionGetMessage msgConnection = await Task.Run(() => { return msgFactory.IsSameServer(); });

            lock (threadLock)
            {
                string sMsgReturned = string.Empty;
                bool isSameServerReturned = false;

                if (msgFactory.SendProcessOk == true)
                {
                    if (CheckMessageConformity(msgConnection, out sMsgReturned))
                    {
                        isSameServerReturned = msgConnection.IsSameServer;

                        // A different server invalidates the saved store: the new server id is
                        // stored, the store label and code are cleared, and the association and
                        // connected flag are reset. TryConnectionToPreviousAsync then refuses to
                        // connect until a store is chosen again.
                        if (!msgConnection.IsSameServer)
                        {
                            if (!string.IsNullOrEmpty(msgConnection.ServerId))
                            {
                                // These settings are written only when the server sent an id;
                                // without one nothing is cleared and an error message is returned.
                                Helpers.Settings.EllevikServerId = msgConnection.ServerId;
                                Helpers.Settings.LibelleDernierMag = "";
                                Helpers.Settings.CodeDernierMag = "";
                                this.InfoAssociation = null;
                                this.setIsConnected(false);
                            }
                            else
                            {
                                sMsgReturned = "Ellevik n'a pas retourné d'Id Serveur !";
                            }
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(msgFactory.ErrorMessage))
                    {
                        sMsgReturned = msgFactory.ErrorMessage;
                    }
                    else
                    {
                        sMsgReturned = "Une erreur s'est produite durant le processus d'envoie/reception";
                    }
                }

                if (!string.IsNullOrEmpty(sMsgReturned))
                {
                    sMsgReturned = sMsgReturned.Insert(0, "Confirmation Id serveur: ");
                }

                return (isSameServerReturned, sMsgReturned);
            }
        }

        /// <summary>
        /// Finds the stores on a server and associates automatically when there is exactly one. It
        /// takes no lock itself; each awaited call locks on its own, so the two steps are not
        /// atomic together.
        /// </summary>
        public async Task<(enumAssoServeurState, List<MagasinEntity>, string sMsgReturned)> FindMagToAssociateWithAsync(string sServerIp)
        {
            (List<MagasinEntity> lMags, string sMsg) tLMagsErrMsg = (null, string.Empty);
            (enumAssoServeurState AssoState, string sMsg) tAssoStateErrMsg = (enumAssoServeurState.Error, string.Empty);

            ServerInfo svServeurInfo = null;

            tLMagsErrMsg = await GetLstMagasinAsync(sServerIp);

            if (tLMagsErrMsg.lMags != null && tLMagsErrMsg.lMags.Count > 0)
            {
                // Example: one store "M" leads straight to SetAssociationToMagAsync with "M", and
                // the list of one is returned with Succes or PstNotAllowed.
                if (tLMagsErrMsg.lMags.Count == 1)
                {
                    svServeurInfo = new ServerInfo()
                    {
                        IpAddress = sServerIp,
                        SelectedMagasin = tLMagsErrMsg.lMags.FirstOrDefault()
                    };

                    tAssoStateErrMsg = await SetAssociationToMagAsync(svServeurInfo);

                    // After a failed association the list is cleared, so the caller never gets a
                    // store with the Error state.
                    if (tAssoStateErrMsg.AssoState == enumAssoServeurState.Error)
                    {
                        // si erreur il ne faut retourner aucun magasin
                        tLMagsErrMsg.lMags = null;
                    }

                    tLMagsErrMsg.sMsg = tAssoStateErrMsg.sMsg;
                }
                else
                {
                    // With several stores nothing is associated; Succes with the full list tells
                    // the caller to let the user pick one. When no stores are found, the state
                    // stays Error, the list is null and the message is the one from the list
                    // fetch.
                    tAssoStateErrMsg.AssoState = enumAssoServeurState.Succes;
                }
            }

            // The message comes from the list fetch, or from the association step when exactly one
            // store was found.
            return (tAssoStateErrMsg.AssoState, tLMagsErrMsg.lMags, tLMagsErrMsg.sMsg);
        }

        /// <summary>
        /// Essaye de se  connecter sur le dernier serveur visité
        /// </summary>
        /// <returns>Un tuple (vrai/faux + message d'erreur) : vrai si la connexion est faite, faux sinon ; 
        /// le message d'erreru est le message de l'erreur que le serveur renvoie</returns>
        public async Task<(bool isConnected, string message)> TryConnectionToPreviousAsync()
        {
            (bool isConnectionOk, string sMsgReturned) TupleRet = (false, string.Empty);

            // Locks the networkService object, not threadLock, so this check does not block with
            // the connection methods; it uses whichever service is assigned at the time.
            lock (networkService)
            {
                // When the saved address fails the check, the message from CheckIpAddress is
                // returned with false and no network request is made.
                if (networkService.CheckIpAddress(Helpers.Settings.IpDernierPoste, out TupleRet.sMsgReturned))
                {
                    if (!string.IsNullOrEmpty(Helpers.Settings.LibelleDernierMag))
                    {
                        TupleRet.isConnectionOk = true;
                    }
                    else
                    {
                        TupleRet.sMsgReturned = "Vous n'avez pas de magasin de connexion !";
                    }
                }
            }

            // A full connection is tried only when the saved address passes the check and a store
            // label is saved; its tuple replaces the local one.
            if (TupleRet.isConnectionOk == true)
            {
                TupleRet = await TryConnectionToAsync(Helpers.Settings.IpDernierPoste);
            }

            return TupleRet;
        }


        /// <summary>
        /// Accepts a connection entity only when it is a ConnectionEntity with a database name, a
        /// Version of at least 2 and at least one store. The checks run in that order and report
        /// only the first failure; for example, Version 1 with a valid name gives the
        /// incompatible-version message.
        /// </summary>
        public bool CheckConnection(BaseEntity beConnection, out string sMsgReturned)
        {
            bool bRet = false;
            sMsgReturned = string.Empty;

            ConnectionEntity siCurrentConnection = beConnection as ConnectionEntity;

            if (siCurrentConnection != null)
            {
                if(string.IsNullOrEmpty(siCurrentConnection.DbName))
                {
                    sMsgReturned = "L'adresse ip " + siCurrentConnection.ServerInformations.IpAddress + " ne renvoie aucun nom de base de données ellevik.";
                }
                else if(siCurrentConnection.Version < 2)
                {
                    sMsgReturned = "La version du serveur ellevik " + siCurrentConnection.ServerInformations.IpAddress + " est incompatible.";
                }
                else if(siCurrentConnection.LstMag == null || siCurrentConnection.LstMag.Count == 0)
                {
                    sMsgReturned = "Le serveur Ellevik " + siCurrentConnection.ServerInformations.IpAddress + " n'a retourné aucun magasin.";
                }
                else
                {
                    bRet = true;
                }
            }
            else
            {
                sMsgReturned = "Il n'y a aucune informations de connexion retourné par Ellevik !";
            }

            return bRet;
        }


        /// <summary>
        /// A null address means the last saved address; the result and message come from the
        /// network service's CheckIpAddress alone, with no request sent to the server.
        /// </summary>
        public bool IsConnectionPossible(out string sReturnedMess, string sAddr = null)
        {
            sReturnedMess = string.Empty;
            if (sAddr == null)
            {
                sAddr = this.GetLastAddr();
            }

            return networkService.CheckIpAddress(sAddr, out sReturnedMess);
        }
        #endregion

        /// <summary>
        /// Verify if the given ellevik message is conform 
        /// to minimal criteria to be valid
        /// </summary>
        /// <param name="MessToCheck">The received ellevik message type</param>
        /// <param name="sErrMsg">Error msg if any</param>
        private bool CheckMessageConformity(ConnectionGetMessage MessToCheck, out string sErrMsg)
        {
            // A reply is conform when it is non-null and carries no error code; an error object
            // without an error code still counts as conform.
            bool bConform = false;
            sErrMsg = string.Empty;

            if (MessToCheck != null)
            {
                // The server's error text is used when there is one, with the code appended;
                // otherwise a generic text with the code is built.
                if (MessToCheck.ReturnedError != null && MessToCheck.ReturnedError.HasErrorCode)
                {
                    if (MessToCheck.ReturnedError.HasErrorMessage)
                    {
                        sErrMsg = MessToCheck.ReturnedError.Message + ". Code Erreur : " + MessToCheck.ReturnedError.Code;
                    }
                    else
                    {
                        sErrMsg = "Erreur retourné par Ellevik. Code Erreur : + " + MessToCheck.ReturnedError.Code;
                    }
                }
                else
                {
                    bConform = true;
                }
            }
            else
            {
                sErrMsg = "Ellevik à bien répondu mais le message est vide";
            }

            return bConform;
        }

        #endregion

        #region signal handlers
        /// <summary>
        /// Handler meant to be attached to a PosteManager's PropertyChanged event; a sender of
        /// another type is ignored without a message.
        /// </summary>
        public void ListenPosteEvent(object sender, PropertyChangedEventArgs arg)
        {
            // Only a null sender or null arguments shows the error toaster.
            if (sender != null && arg != null)
            {
                PosteManager pstManager = sender as PosteManager;

                if (pstManager != null)
                {
                    switch (arg.PropertyName)
                    {
                        // Only "PosteInformation" is handled: the manager's code and label are
                        // copied into the association data, which does nothing while no
                        // association is held.
                        case "PosteInformation":
                            string sCode = pstManager.CodePoste;
                            string sLabel = pstManager.LabelPoste;
                            this.SetPstCodeLabel(in sCode, in sLabel);
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                // Shows a short toaster through BaseViewModel instead of throwing, so a bad event
                // never escapes the handler.
                BaseViewModel.DisplayErrorToaster("Impossible de gérér l'évenement du gestionnaire de poste", ErrorToaster.LENGTH_SHORT);
            }
        }
        #endregion
    }
}
