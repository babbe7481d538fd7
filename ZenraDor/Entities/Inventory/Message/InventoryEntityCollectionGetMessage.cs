/*
 * Response of type ReturnEntityCollection that adds a list of InventoryEntity, read from
 * InventoryEntityCollection/InventoryEntity elements, to the common result fields. The list is
 * null when that element is absent.
 */
using System.Collections.Generic;

using ZenraDor.Entities.Common;

using System.Xml.Serialization;

namespace ZenraDor.Entities.Inventory.Message
{
    [XmlTypeAttribute("ReturnEntityCollection")]
    public class InventoryEntityCollectionGetMessage : BasicGetMessage
    {
        public InventoryEntityCollectionGetMessage()
        {
        }

        [XmlArray("InventoryEntityCollection"), XmlArrayItem("InventoryEntity")]
        public List<InventoryEntity> InventoryCollection { get; set; }
    }
}
