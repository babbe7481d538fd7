/*
 * Loads the inventory collection by sending an InventoryPostMessage with the GetInv action through
 * the inherited SendMessage.
 */
using ZenraDor.Entities.Inventory.Message;
using ZenraDor.Entities.Inventory;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class InventoryMessageFactory : MessageFactory<InventoryPostMessage, InventoryEntityCollectionGetMessage>
    {
        public InventoryEntityCollectionGetMessage LoadInventory()
        {
            InventoryPostMessage _PostMessageObject = BuildMessageParameter("GetInv");

            return base.SendMessage(_PostMessageObject);
        }

        /// <summary>
        /// With no argument the action defaults to an empty string.
        /// </summary>
        private InventoryPostMessage BuildMessageParameter(string msgAction = "")
        {
            return new InventoryPostMessage()
            {
                ActionName = msgAction
            };
        }

    }
}
