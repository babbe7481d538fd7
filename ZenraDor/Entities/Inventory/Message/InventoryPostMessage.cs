/*
 * Request of type Inv with only the inherited action attribute.
 */
using ZenraDor.Entities.Common.Message;
using System.Xml.Serialization;

namespace ZenraDor.Entities.Inventory.Message
{
    [XmlType("Inv")]
    public class InventoryPostMessage : BasicPostMessageXmlSerializer
    {
    }
}
