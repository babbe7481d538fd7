/*
 * Response of type GetOutItem carrying a result code, a message and an Items list of OutItem. It
 * does not derive from BasicGetMessage, so it has no error or warning fields.
 */
using System.Collections.Generic;

using System.Xml.Serialization;

namespace ZenraDor.Entities.DebugReturnControl.Message
{
    [XmlTypeAttribute("GetOutItem")]
    public class DebugReturnGetMessage
    {
        public DebugReturnGetMessage()
        {
        }

        [XmlArray("Items"), XmlArrayItem("ItemEntity")]
        public List<OutItem> ItemCollection { get; set; }

        [XmlElement("retour")]
        public int ResultCode { get; set; }

        [XmlElement("message")]
        public string Message { get; set; }
    }
}
