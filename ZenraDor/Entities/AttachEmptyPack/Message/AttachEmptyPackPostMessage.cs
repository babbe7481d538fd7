/*
 * A post message with no members of its own, serialized under the XML type name "AttachEmptyPack"
 * like the get message.
 */
using System.Xml.Serialization;
using ZenraDor.Entities.Common.Message;

namespace ZenraDor.Entities.AttachEmptyPack.Message
{
    [XmlType("AttachEmptyPack")]
    public class AttachEmptyPackPostMessage : BasicPostMessageXmlSerializer
    {

    }
}
