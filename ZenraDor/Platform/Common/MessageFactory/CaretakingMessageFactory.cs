/*
 * Requests caretaking data for an item code by building a "Get" message and sending it through the
 * inherited SendMessage.
 */
using ZenraDor.Entities.Caretaking.Message;
using ZenraDor.Entities.Common;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class CaretakingMessageFactory : MessageFactory<CaretakingPostMessage, CaretakingGetMessage>
    {
        public CaretakingGetMessage GetCaretakingData(string csCodeItem)
        {
            CaretakingPostMessage mParam = null;
            CaretakingGetMessage mResult = null;
            mParam = BuildMessageParameter(csCodeItem, "Get");
            // BuildMessageParameter is virtual. An override that returns null makes this method
            // return null without sending anything.
            if (mParam != null)
            {
                mResult = SendMessage(mParam, null);
            }
            return mResult;
        }

        protected virtual CaretakingPostMessage BuildMessageParameter(string csCode, string csMsgAction)
        {
            return new CaretakingPostMessage
            {
                ActionName = csMsgAction,
                Code = csCode
            };
        }
    }
}
