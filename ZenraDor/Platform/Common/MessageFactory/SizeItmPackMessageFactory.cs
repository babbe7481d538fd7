/*
 * Fetches size data for an item code by sending a SizeItmPackPostMessage with the GetSize action
 * and the code in CodeItm through the inherited SendMessage.
 */
using ZenraDor.Entities.SizeItmPack.Message;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class SizeItmPackMessageFactory : MessageFactory<SizeItmPackPostMessage, SizeItmPackGetMessage>
    {
        public SizeItmPackGetMessage GetData(string sCode)
        {
            // The builder takes the code first and the action second.
            SizeItmPackPostMessage _PostMessageObject = BuildMessageParameter(sCode, "GetSize");

            return base.SendMessage(_PostMessageObject);
        }

        private SizeItmPackPostMessage BuildMessageParameter(
                                                                string sCode,
                                                                string msgAction
                                                              )
        {
            return new SizeItmPackPostMessage()
            {
                ActionName = msgAction,
                CodeItm = sCode
            };
        }
    }
}
