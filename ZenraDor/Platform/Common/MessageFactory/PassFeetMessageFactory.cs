/*
 * Fetches data for a code by sending a PassFeetPostMessage with the Get action through the
 * inherited SendMessage and returning its PassFeetGetMessage.
 */
using ZenraDor.Entities.PassFeet.Message;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class PassFeetMessageFactory : MessageFactory<PassFeetPostMessage, PassFeetGetMessage>
    {
        public PassFeetGetMessage GetData(string sCode)
        {
            PassFeetPostMessage _PostMessageObject = null;
            PassFeetGetMessage _GetMessageObject = null;

            // Argument order is code then action; swapping them would send the code as the action
            // name.
            _PostMessageObject = BuildMessageParameter(sCode, "Get");

            if (_PostMessageObject != null)
            {
                _GetMessageObject = base.SendMessage(_PostMessageObject);
            }

            return _GetMessageObject;
        }

        private PassFeetPostMessage BuildMessageParameter(string sCode, string msgAction)
        {
            return new PassFeetPostMessage()
            {
                ActionName = msgAction,
                Code = sCode
            };
        }
    }
}
