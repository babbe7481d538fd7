/*
 * Sends the two requests of the empty-pack attachment screen through the inherited SendMessage:
 * the initial load and the fetch of the local packages that have empty packs. Both messages carry
 * only an action name, and only the initial load passes a timeout context taken from the
 * quick-connection settings.
 */
using ZenraDor.Entities.Common.Message;
using ZenraDor.Entities.AttachEmptyPack;
using ZenraDor.Entities.AttachEmptyPack.Message;
using ZenraDor.Entities.AttachEmptyPackDetail.Message;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.ViewModels;
using ZenraDor.Classes;
using ZenraDor.Helpers;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class AttachEmptyPackMessageFactory : MessageFactory<AttachEmptyPackPostMessage, AttachEmptyPackGetMessage>
    {
        #region Load of the AttachEmptyPack initial data
        public AttachEmptyPackGetMessage InitAttachEmptyPack()
        {
            TimeOutContext timeOutCtxt = null;
            // Settings are read each time the initial load runs, so the attempt count and the
            // timeouts follow the current configuration.
            timeOutCtxt = new TimeOutContext()
            {
                SocketNbTentative = Settings.SocketNbTentativeConnection,
                SocketTimeOut1 = Settings.SocketTimeOut1,
                SocketTimeOut2 = Settings.SocketTimeOut2,
                TempsAttenteConnexion = Settings.TempsAttenteConnexionRapide
            };
            AttachEmptyPackPostMessage attchEmptyPckPostMesage = BuildMessageParameter("Init");
            return SendMessage(attchEmptyPckPostMesage, timeOutCtxt);
        }
        #endregion

        #region Recuperation des Forfait Locaux
        public AttachEmptyPackGetMessage GetFlWithEmptyPacks()
        {
            AttachEmptyPackPostMessage attchEmptyPckPostMesage = BuildMessageParameter("GetFLs");
            return SendMessage(attchEmptyPckPostMesage);
        }
        #endregion

        #region BuildMessage
        /// <summary>
        /// Sets only ActionName, so no other field of the post message is filled by this class.
        /// </summary>
        private AttachEmptyPackPostMessage BuildMessageParameter(string msgAction)
        {
            return new AttachEmptyPackPostMessage()
            {
                ActionName = msgAction
            };
        }
        #endregion
    }
}
