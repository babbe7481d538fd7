/*
 * Sends waiting line requests with root WaitingLineIn or WaitingLineOut through the inherited
 * SendMessage, which returns a WaitingLineEntity.
 */
using System.Collections.Generic;

using ZenraDor.Classes;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.WaitingLine;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class WaitingLineMessageFactory : MessageFactory<BasicPostMessage, WaitingLineEntity>
    {
        public WaitingLineEntity AddUserInLine(string itemCode)
        {
            BasicPostMessage _PostMessageObject = new BasicPostMessage()
            {
                Root = "WaitingLineIn",
                ActionName = string.Empty,
                Parameters = new List<string>()
            };

            // The itemCode pair is added only for a non-empty code. With a null or empty code the
            // Parameters list stays empty, but the request is still sent.
            if (!string.IsNullOrEmpty(itemCode))
            {
                _PostMessageObject.Parameters.Add("itemCode");
                _PostMessageObject.Parameters.Add(itemCode);
            }

            return base.SendMessage(_PostMessageObject);
        }

        public WaitingLineEntity RemoveUserInLine(string itemCode)
        {
            BasicPostMessage _PostMessageObject = new BasicPostMessage()
            {
                Root = "WaitingLineOut",
                ActionName = string.Empty,
                Parameters = new List<string>()
            };

            // Same rule as AddUserInLine: only a non-empty code adds the itemCode pair.
            if (!string.IsNullOrEmpty(itemCode))
            {
                _PostMessageObject.Parameters.Add("itemCode");
                _PostMessageObject.Parameters.Add(itemCode);
            }

            return base.SendMessage(_PostMessageObject);
        }
    }
}
