/*
 * Request of type InvItm carrying the parent code as a code attribute and the items to send as
 * Itms/Itm elements.
 */
using System.Collections.Generic;

using ZenraDor.Entities.Common.Message;

using System.Xml.Serialization;

namespace ZenraDor.Entities.Inventory.Message
{
    [XmlType("InvItm")]
    public class InventoryItemPostMessage : BasicPostMessageXmlSerializer
    {
        public InventoryItemPostMessage()
        {
            // Starts with an empty list so callers can add items without a null check.
            ItemCollection = new List<InvItmToSyncEntity>();
        }

        [XmlAttribute("code")]
        public int CodeParent { get; set; }

        [XmlArray("Itms"), XmlArrayItem("Itm")]
        public List<InvItmToSyncEntity> ItemCollection { get; set; }
    }
}
