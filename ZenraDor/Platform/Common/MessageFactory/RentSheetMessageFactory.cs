/*
 * Asks about a rent sheet's state by sending an IsOpened action with the sheet code through the
 * inherited SendMessage overload that takes a timeout context.
 */
using ZenraDor.Entities.RentSheet.Message;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class RentSheetMessageFactory : MessageFactory<RentSheetPostMessage, RentSheetGetMessage>
    {
        public RentSheetGetMessage IsRentSheetOpened(string sRentSheetCode)
        {
            RentSheetPostMessage _PostMessageObject = null;
            RentSheetGetMessage _GetMessageObject = null;
            Classes.TimeOutContext _TimeOutContext = null;

            // Combines the connection retry count and the quick connection wait with the standard
            // first and second socket timeouts, all read from Settings, for this status check.
            _TimeOutContext = new Classes.TimeOutContext()
            {
                SocketNbTentative = Helpers.Settings.SocketNbTentativeConnection,
                SocketTimeOut1 = Helpers.Settings.SocketTimeOut1,
                SocketTimeOut2 = Helpers.Settings.SocketTimeOut2,
                TempsAttenteConnexion = Helpers.Settings.TempsAttenteConnexionRapide
            };

            _PostMessageObject = BuildMessageParameter("IsOpened", sRentSheetCode);

            if (_PostMessageObject != null)
            {
                _GetMessageObject = base.SendMessage(_PostMessageObject, _TimeOutContext);
            }

            return _GetMessageObject;
        }

        /// <summary>
        /// The code defaults to null and is copied into sCode without checks.
        /// </summary>
        private RentSheetPostMessage BuildMessageParameter(string action, string sRentSheetCode = null)
        {
            return new RentSheetPostMessage
            {
                ActionName = action,
                sCode = sRentSheetCode
            };
        }
    }
}
