/*
 * Sends item exchange requests. ReturnItem issues a retour action that carries only the incoming
 * item code. TakeoutItem issues a sortie action with any of the incoming, outgoing, sheet code and
 * sheet index values. Both build an ExchangePostMessage through BuildMessageParameter and return
 * the inherited SendMessage result.
 */
using ZenraDor.Entities.Exchange;
using ZenraDor.Entities;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class ExchangeMessageFactory : MessageFactory<ExchangePostMessage, ExchangeGetMessage>
    {
        public ExchangeGetMessage ReturnItem(string IncomingItemCode)
        {
            ExchangePostMessage parameterObject = BuildMessageParameter("retour", IncomingItemCode);

            return SendMessage(parameterObject);
        }

        /// <summary>
        /// Every argument defaults to null, so any value the caller omits reaches the message as a
        /// null field rather than being skipped.
        /// </summary>
        public ExchangeGetMessage TakeoutItem(string IncomingItemCode = null, string OutcomingItemCode = null, string SheetCode = null, string SheetIndex = null)
        {
            ExchangePostMessage parameterObject = BuildMessageParameter("sortie", IncomingItemCode, OutcomingItemCode, SheetCode, SheetIndex);

            return SendMessage(parameterObject);
        }

        private ExchangePostMessage BuildMessageParameter(string action, string IncomingItemCode = null, string OutcomingItemCode = null, string SheetCode = null, string SheetIndex = null)
        {
            return new ExchangePostMessage
            {
                ActionName = action,

                IncomingItemCode = IncomingItemCode,
                OutcomingItemCode = OutcomingItemCode,
                SheetCode = SheetCode,
                SheetIndex = SheetIndex
            };
        }
    }
}
