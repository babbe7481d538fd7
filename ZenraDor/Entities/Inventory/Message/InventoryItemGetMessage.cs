/*
 * Response of type InventoryItem that adds a list of InventoryItemEntity, read from InvIts/InvI
 * elements, to the common result fields.
 */
using System.Collections.Generic;

using ZenraDor.Entities.Common;

using System.Xml.Serialization;

namespace ZenraDor.Entities.Inventory.Message
{
    [XmlTypeAttribute("InventoryItem")]
    public class InventoryItemGetMessage : BasicGetMessage
    {
        [XmlArray("InvIts"), XmlArrayItem("InvI")]
        public List<InventoryItemEntity> ItemCollection { get; set; }
    }
}
