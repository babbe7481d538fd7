using ZenraDor.Classes;
using ZenraDor.Entities.NetworkParameters.Message;
using ZenraDor.Helpers;
using Xamarin.Forms;

namespace ZenraDor.Platform.Common.MessageFactory
{
    /// <summary>
    /// Builds connection requests for the server address given at construction and sends them.
    /// </summary>
    public class NetworkMessageFactory : MessageFactory<ConnectionPostMessage, ConnectionGetMessage>
    {
        public NetworkMessageFactory(string targetIp) : base()
        {
            // The target address is kept on the base factory, not in this class.
            this.IpServerAdress = targetIp;
        }

        /// <summary>
        /// Méthode qui communique avec un serveur afin de récupérer des informations
        /// </summary>
        /// <returns>Entité de retour qui ne contient pas d'erreur si tous a marché</returns>
        public ConnectionGetMessage GetServerInformations()
        {
            // Every request in this class uses the same settings: the connection retry count, the
            // connection timeout for both socket timeouts, and the fast connection wait. Each call
            // builds a new context from the current Settings values.
            ITimeOutContext timeOutContext = new TimeOutContext()
            {
                SocketNbTentative = Settings.SocketNbTentativeConnection,
                SocketTimeOut1 = Settings.SocketTimeOutConnection,
                SocketTimeOut2 = Settings.SocketTimeOutConnection,
                TempsAttenteConnexion = Settings.TempsAttenteConnexionRapide
            };
            // The action name chooses the server operation and must match the name the server
            // expects exactly.
            ConnectionPostMessage postMessage = BuildMessageParameter("InfoEllevik");

            // Failures are reported in the returned message, so callers must check it for errors.
            return SendMessage(postMessage, timeOutContext);
        }

        /// <summary>
        /// Méthode qui communique avec un serveur afin de récupérer des la liste des magasins
        /// </summary>
        /// <returns>Entité de retour qui ne contient pas d'erreur si tous a marché</returns>
        public ConnectionGetMessage GetLstMag()
        {
            ITimeOutContext timeOutContext = new TimeOutContext()
            {
                SocketNbTentative = Settings.SocketNbTentativeConnection,
                SocketTimeOut1 = Settings.SocketTimeOutConnection,
                SocketTimeOut2 = Settings.SocketTimeOutConnection,
                TempsAttenteConnexion = Settings.TempsAttenteConnexionRapide
            };
            ConnectionPostMessage postMessage = BuildMessageParameter("LstMag");

            return SendMessage(postMessage, timeOutContext);
        }

        /// <summary>
        /// Méthode qui envoie un message d'association de magasin
        /// </summary>
        /// <param name="sCodeMag">Le code du magasin</param>
        /// <returns>Entité de retour qui ne contient pas d'erreur si tous a marché</returns>
        public ConnectionGetMessage SendAssociationToMag(string sCodeMag, bool updtDataAssociation = false)
        {
            ITimeOutContext timeOutContext = new TimeOutContext()
            {
                SocketNbTentative = Settings.SocketNbTentativeConnection,
                SocketTimeOut1 = Settings.SocketTimeOutConnection,
                SocketTimeOut2 = Settings.SocketTimeOutConnection,
                TempsAttenteConnexion = Settings.TempsAttenteConnexionRapide
            };

            // The store code goes in CodeMag. updtDataAssociation is sent as "1" or "0".
            ConnectionPostMessage postMessage = BuildMessageParameter("AssociateMag", updtDataAssociation, sCodeMag);

            return SendMessage(postMessage, timeOutContext);
        }

        /// <summary>
        /// Méthode qui envoie un message pour savoir si un magasin peut être changé
        /// </summary>
        /// <returns>Entité de retour qui ne contient pas d'erreur si tous a marché</returns>
        public ConnectionGetMessage IsMagChangeable()
        {
            ITimeOutContext timeOutContext = new TimeOutContext()
            {
                SocketNbTentative = Settings.SocketNbTentativeConnection,
                SocketTimeOut1 = Settings.SocketTimeOutConnection,
                SocketTimeOut2 = Settings.SocketTimeOutConnection,
                TempsAttenteConnexion = Settings.TempsAttenteConnexionRapide
            };

            ConnectionPostMessage postMessage = BuildMessageParameter("MagChangeable");

            return SendMessage(postMessage, timeOutContext);
        }

        /// <summary>
        /// Méthode qui envoie un message pour savoir si il y a le même serveur derriere
        /// </summary>
        /// <returns>Entité de retour qui ne contient pas d'erreur si tous a marché</returns>
        public ConnectionGetMessage IsSameServer()
        {
            ITimeOutContext timeOutContext = new TimeOutContext()
            {
                SocketNbTentative = Settings.SocketNbTentativeConnection,
                SocketTimeOut1 = Settings.SocketTimeOutConnection,
                SocketTimeOut2 = Settings.SocketTimeOutConnection,
                TempsAttenteConnexion = Settings.TempsAttenteConnexionRapide
            };

            ConnectionPostMessage postMessage = BuildMessageParameter("IsSameServer");

            return SendMessage(postMessage, timeOutContext);
        }


        /// <summary>
        /// Méthode qui envoie un message pour etablire une connection entre le terminaux & le ellevik
        /// </summary>
        /// <returns>Entité de retour qui ne contient pas d'erreur si tous a marché</returns>
        public ConnectionGetMessage SendDirectConnectionMessage(bool updtDataAssociation = false)
        {
            ITimeOutContext timeOutContext = new TimeOutContext()
            {
                SocketNbTentative = Settings.SocketNbTentativeConnection,
                SocketTimeOut1 = Settings.SocketTimeOutConnection,
                SocketTimeOut2 = Settings.SocketTimeOutConnection,
                TempsAttenteConnexion = Settings.TempsAttenteConnexionRapide
            };

            // No store code is sent here, so CodeMag stays null.
            ConnectionPostMessage postMessage = BuildMessageParameter("Connexion", updtDataAssociation);

            return SendMessage(postMessage, timeOutContext);
        }

        /// <summary>
        /// With the defaults, CodeMag is null and UpdtAssoData is "0". Only the association and
        /// connection calls pass a true flag.
        /// </summary>
        private ConnectionPostMessage BuildMessageParameter(string sActionName = null, bool bUpdtAssoData = false, string sCodeMag = null)
        {
            // The flag is sent as text, not as a bool: true becomes "1" and false becomes "0".
            string sAssoDataFlag = bUpdtAssoData ? "1" : "0";
            return new ConnectionPostMessage
            {
                ActionName = sActionName,
                CodeMag = sCodeMag,
                UpdtAssoData = sAssoDataFlag
            };
        }
    }
}
