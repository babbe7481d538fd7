using ZenraDor.Classes;
using ZenraDor.Entities.Common;
using ZenraDor.ViewModels;
using Sockets.Plugin;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace ZenraDor.Platform.Common.MessageFactory
{
    /// <summary>
    /// Base for every request type. It serialises TPost, sends it in one TCP exchange to
    /// IpServerAdress on TcpPortNumber, and deserialises the reply as TGet. Failures are reported
    /// through SendProcessOk and ErrorMessage, not exceptions.
    /// </summary>
    public abstract class MessageFactory<TPost, TGet> : IMessageFactory<TPost, TGet>
    {
        public MessageFactory()
        {
            this.TcpPortNumber = 7391;
            // The address is read once here. ListenConnectionEvent replaces it when the connection
            // service reports a new server address.
            this.IpServerAdress = Helpers.Settings.IpDernierPoste;
        }

        /// <summary>
        /// propriété a utiliser lors du changement de magasin si le magasin n'utilise pas le même serveur
        /// </summary>
        public int TcpPortNumber { get; set; }
        protected string IpServerAdress { get; set; }
        /// <summary>
        /// Propriété mis a jour pas le résultat de la méthode
        /// </summary>
        public bool SendProcessOk { get; set; } = false;

        public string ErrorMessage { get; set; }


        /// <summary>
        /// Méthode qui sérialise le message à envoyer
        /// </summary>
        /// <param name="message">le message à envoyer</param>
        /// <returns>Le message à envoyer sérialisé</returns>
        public virtual string SerializeMessageToSend(TPost message)
        {
            //on sérialise le message a envoyer
            return XmlConverter.Serialize(message);
        }

        /// <summary>
        /// Méthode qui envoi un messages et reçoir également la réponse reçu du serveur
        /// </summary>
        /// <param name="message">le message en entré de la fonction</param>
        /// <param name="TimeOutContext">les infos sur les tempsd'atente</param>
        /// <returns>le messages désérialisé pour récupérer le résultat</returns>
        public virtual TGet SendMessage(TPost message, ITimeOutContext TimeOutContext = null)
        {
            // Reset first so a success from an earlier call on this instance cannot carry over.
            // ErrorMessage is not reset, so read it only when SendProcessOk is false.
            SendProcessOk = false;
            string messageSerializeToSend = SerializeMessageToSend(message);



            TGet retour;
            string sRetourSerialise = string.Empty;

            try
            {
                // With no address, no connection is attempted and the result is the default value.
                if (!string.IsNullOrEmpty(IpServerAdress))
                {
                    sRetourSerialise = SendTcpMessage(messageSerializeToSend, TimeOutContext);
                    retour = XmlConverter.Deserialize<TGet>(sRetourSerialise);
                    SendProcessOk = true;
                }
                else
                {
                    ErrorMessage = "Il n'y a aucune adresse IP renseignée pour communiquer avec";
                    retour = default(TGet);
                }
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException is treated as a reply whose shape does not match
                // TGet.
                ErrorMessage = "Réponse de ellevik erroné, avez-vous la bonne version de Ellevik ?";
                SendProcessOk = false;
                retour = default(TGet);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                SendProcessOk = false;
                retour = default(TGet);
            }

            // A reply that did not parse as TGet may still be an error entity from the server. If
            // it parses, its message and code replace ErrorMessage, e.g. "Article inconnu (12)".
            if (!SendProcessOk)
            {
                try
                {
                    //on essai de rechargé le message même si on a une erreur
                    ErrorEntity returnedError = XmlConverter.Deserialize<ErrorEntity>(sRetourSerialise);
                    if (returnedError != null)
                    {
                        ErrorMessage = returnedError.Message + " (" + returnedError.Code + ")";
                    }
                }
                catch (Exception)
                {
                    //on est pas passé de toute manière
                }
            }

            return retour;
        }

        /// <summary>
        /// Méthode qui envoi un messages et reçoir également la réponse reçu du serveur
        /// </summary>
        /// <param name="message">le message sérialisé à envoyer</param>
        /// <returns>le messages retourné par le serveur</returns>
        public string SendTcpMessage(string message, ITimeOutContext TimeOutContext = null)
        {

            string receiveMessage = "";

            bool BconnectState = true;
            //connection du socket
            TcpSocketClient socketForSend = new TcpSocketClient();
            try
            {
                //envoi du message avec reception de la reponse
                cUtilitaireEllevik.EnvoieReceptionTCP(socketForSend, IpServerAdress, TcpPortNumber, message, ref BconnectState, ref receiveMessage, TimeOutContext);



            }
            catch (Exception ex)
            {
                //on delete la connexion
                if (BconnectState)
                {
                    socketForSend.DisconnectAsync();
                };

                if (socketForSend != null)
                {
                    socketForSend.Dispose();
                }
                //on throw l'exception pour la gérée derrier
                throw ex;

            }

            //on delete la connexion
            if (BconnectState)
            {
                socketForSend.DisconnectAsync();
            };
            if (socketForSend != null)
            {
                socketForSend.Dispose();
            }
            return receiveMessage;

        }

        /// <summary>
        /// Only an "AddrServeur" change raised by an EllevikConnection updates the address. Other
        /// properties and other senders are ignored. A null sender or null args shows an error
        /// toaster.
        /// </summary>
        public void ListenConnectionEvent(object sender, PropertyChangedEventArgs arg)
        {
            if (sender != null && arg != null)
            {
                if (arg.PropertyName == "AddrServeur")
                {
                    EllevikConnection ellevikConn = sender as EllevikConnection;
                    if (ellevikConn != null)
                    {
                        IpServerAdress = ellevikConn.GetLastAddr();
                    }
                }
            }
            else
            {
                BaseViewModel.DisplayErrorToaster("Impossible de gérér l'évenement de gestionnaire de connexion", ErrorToaster.LENGTH_SHORT);
            }
        }
    }
}
