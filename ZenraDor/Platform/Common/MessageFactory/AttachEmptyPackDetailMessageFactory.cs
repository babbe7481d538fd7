/*
 * Builds request messages for the empty-pack detail of a rent sheet and sends them through the
 * inherited SendMessage: loading the sheet's items, checking an item, and attaching an item to a
 * pack. Each public method passes an action name and its own arguments to BuildMessageParameter,
 * which fills the single post message type, so any field a method does not supply keeps that
 * builder's default. Only the item check passes its own timeout context, built from the
 * quick-connection settings.
 */
using ZenraDor.Entities.Common.Message;
using ZenraDor.Entities.AttachEmptyPackDetail.Message;
using ZenraDor.Classes;
using ZenraDor.Helpers;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class AttachEmptyPackDetailMessageFactory : MessageFactory<AttachEmptyPackDetailPostMessage, AttachEmptyPackDetailGetMessage>
    {
        #region Load of the AttachEmptyPackDetail initial data
        public AttachEmptyPackDetailGetMessage LoadItemData(int iRentSheetCode)
        {
            AttachEmptyPackDetailPostMessage _packDetailPostMessage = BuildMessageParameter("GetItms", iRentSheetCode);
            return SendMessage(_packDetailPostMessage);
        }
        #endregion

        #region Check d'un Item
        public AttachEmptyPackDetailGetMessage CheckItm(int iRentSheetCode, string sCategItmCode, string sItmCode, int iIndCodeCat, int iPackIndice)
        {
            TimeOutContext timeOutCtxt = null;
            // Copies the connection attempt count, both socket timeouts and the quick connection
            // wait from Settings each time a check runs, so a settings change applies to the next
            // check.
            timeOutCtxt = new TimeOutContext()
            {
                SocketNbTentative = Settings.SocketNbTentativeConnection,
                SocketTimeOut1 = Settings.SocketTimeOut1,
                SocketTimeOut2 = Settings.SocketTimeOut2,
                TempsAttenteConnexion = Settings.TempsAttenteConnexionRapide
            };
            // BuildMessageParameter takes the pack index before the category index, the reverse of
            // this method's parameter order, hence the swapped arguments.
            AttachEmptyPackDetailPostMessage _packDetailPostMessage = BuildMessageParameter("CheckItm", iRentSheetCode, sCategItmCode, sItmCode, iPackIndice, iIndCodeCat);
            return SendMessage(_packDetailPostMessage, timeOutCtxt);
        }
        #endregion

        #region Association d'un Item à un pack
        public AttachEmptyPackDetailGetMessage AssoPackElemWithItm(int iRentSheetCode, int iPackIndice, string sCategItmCode, string sItmCode, int iIndCodeCat, long lCodeEtapeEnregistre)
        {
            AttachEmptyPackDetailPostMessage _packDetailPostMessage = BuildMessageParameter("AddItmToPack", iRentSheetCode, sCategItmCode, sItmCode, iPackIndice, iIndCodeCat, lCodeEtapeEnregistre);
            return SendMessage(_packDetailPostMessage);
        }
        #endregion

        #region BuildMessage
        /// <summary>
        /// Any value the caller leaves out goes into the message as null for strings and -1 for
        /// numbers; for example LoadItemData yields a message with only ActionName and
        /// iRentSheetCode set, and the pack index, category index and step code all at -1.
        /// </summary>
        private AttachEmptyPackDetailPostMessage BuildMessageParameter(string msgAction, int iRentSheetCode, string sCategItmCode = null, string sItmCode = null, int iPackIndice = -1, int iIndCodeCat = -1, long lCodeEtapeEnregistre = -1)
        {
            return new AttachEmptyPackDetailPostMessage()
            {
                ActionName = msgAction,
                iRentSheetCode = iRentSheetCode,
                iPackIndice = iPackIndice,
                sPackCategCode = sCategItmCode,
                sItmCode = sItmCode,
                iIndiceCodeCat = iIndCodeCat,
                lCodeEtapeEnregistre = lCodeEtapeEnregistre
            };
        }
        #endregion
    }
}
