/*
 * Requests forecast data for an item category. GetData sends a Get action with a code, and
 * GetDetailsData sends a GetDetails action with a code, size and date. Both build an
 * ItmCategForecastPostMessage through BuildMessageParameter and return the inherited SendMessage
 * result.
 */
using ZenraDor.Entities.ItmCategForecast.Message;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class ItmCategForecastMessageFactory : MessageFactory<ItmCategForecastPostMessage, ItmCategForecastGetMessage>
    {
        public ItmCategForecastGetMessage GetData(string sCode)
        {
            ItmCategForecastPostMessage _PostMessageObject = null;
            ItmCategForecastGetMessage _GetMessageObject = null;

            _PostMessageObject = BuildMessageParameter("Get", sCode);

            // BuildMessageParameter returns a new object, so the message is always sent here.
            if (_PostMessageObject != null)
            {
                _GetMessageObject = base.SendMessage(_PostMessageObject);
            }

            return _GetMessageObject;
        }

        public ItmCategForecastGetMessage GetDetailsData(string sCode, string sSize, string sDate)
        {
            ItmCategForecastPostMessage _PostMessageObject = null;
            ItmCategForecastGetMessage _GetMessageObject = null;

            _PostMessageObject = BuildMessageParameter("GetDetails", sCode, sSize, sDate);

            if (_PostMessageObject != null)
            {
                _GetMessageObject = base.SendMessage(_PostMessageObject);
            }

            return _GetMessageObject;
        }

        /// <summary>
        /// Arguments that are not supplied stay null in the message. No value is checked or
        /// converted, so sDate is sent as the caller's string.
        /// </summary>
        private ItmCategForecastPostMessage BuildMessageParameter(string msgAction, string sCode = null, string sSize = null, string sDate = null)
        {
            return new ItmCategForecastPostMessage()
            {
                ActionName = msgAction,
                Code = sCode,
                Size = sSize,
                Date = sDate
            };
        }
    }
}
