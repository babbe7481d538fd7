/*
 * Sends saler requests with four actions: GetSalerAssociated, GetLstSalers, AssoSaler with a code
 * and password, and ResetAssoSaler. Each public method builds an identical TimeOutContext from the
 * connection settings. It passes that context and a SalerPostMessage to the inherited SendMessage
 * overload that takes a timeout context.
 */
using ZenraDor.Entities.Saler.Message;
using ZenraDor.Classes;
using ZenraDor.Helpers;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class SalerMessageFactory : MessageFactory<SalerPostMessage, SalerGetMessage>
    {

        public SalerGetMessage GetSalerAssociated()
        {
            // Both socket timeouts use SocketTimeOutConnection, paired with the connection retry
            // count and the quick connection wait. The same four values are repeated in every
            // method, so a change must be made in all four.
            TimeOutContext _TimeOutContext = new TimeOutContext()
            {
                SocketNbTentative = Settings.SocketNbTentativeConnection,
                SocketTimeOut1 = Settings.SocketTimeOutConnection,
                SocketTimeOut2 = Settings.SocketTimeOutConnection,
                TempsAttenteConnexion = Settings.TempsAttenteConnexionRapide
            };

            SalerPostMessage _PostMessageObject = BuildMessageParameter("GetSalerAssociated");

            return base.SendMessage(_PostMessageObject, _TimeOutContext);
        }


        public SalerGetMessage GetLstSaler()
        {
            TimeOutContext _TimeOutContext = new TimeOutContext()
            {
                SocketNbTentative = Settings.SocketNbTentativeConnection,
                SocketTimeOut1 = Settings.SocketTimeOutConnection,
                SocketTimeOut2 = Settings.SocketTimeOutConnection,
                TempsAttenteConnexion = Settings.TempsAttenteConnexionRapide
            };

            // The action string sent is GetLstSalers, and no code or password is set.
            SalerPostMessage _PostMessageObject = BuildMessageParameter("GetLstSalers");

            return base.SendMessage(_PostMessageObject, _TimeOutContext);
        }


        public SalerGetMessage SetAssoToSaler(string sCode, string sPwd)
        {
            TimeOutContext _TimeOutContext = new TimeOutContext()
            {
                SocketNbTentative = Settings.SocketNbTentativeConnection,
                SocketTimeOut1 = Settings.SocketTimeOutConnection,
                SocketTimeOut2 = Settings.SocketTimeOutConnection,
                TempsAttenteConnexion = Settings.TempsAttenteConnexionRapide
            };

            // The code and password are placed in sCode and sPassWrd as given, without checks.
            SalerPostMessage _PostMessageObject = BuildMessageParameter("AssoSaler", sCode, sPwd);

            return base.SendMessage(_PostMessageObject, _TimeOutContext);
        }


        public SalerGetMessage ResetAssoToSaler()
        {
            TimeOutContext _TimeOutContext = new TimeOutContext()
            {
                SocketNbTentative = Settings.SocketNbTentativeConnection,
                SocketTimeOut1 = Settings.SocketTimeOutConnection,
                SocketTimeOut2 = Settings.SocketTimeOutConnection,
                TempsAttenteConnexion = Settings.TempsAttenteConnexionRapide
            };

            // No code or password is supplied, so both fields are sent as null.
            SalerPostMessage _PostMessageObject = BuildMessageParameter("ResetAssoSaler");

            return base.SendMessage(_PostMessageObject, _TimeOutContext);
        }

        /// <summary>
        /// A code or password that is not supplied defaults to null in the message.
        /// </summary>
        private SalerPostMessage BuildMessageParameter(string msgAction, string sCode = null, string sPwd = null)
        {
            return new SalerPostMessage()
            {
                ActionName = msgAction,
                sCode = sCode,
                sPassWrd = sPwd
            };
        }
    }
}
