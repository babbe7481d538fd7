/*
 * Request message with two strings, sPassWrd sent as the Pwd element and sCode as the Code
 * element, under the SalerMsg type name.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common.Message;

namespace ZenraDor.Entities.Saler.Message
{
    [XmlType("SalerMsg")]
    public class SalerPostMessage : BasicPostMessageXmlSerializer
    {
        [DataMember]
        [XmlElement("Pwd")]
        public string sPassWrd { get; set; }

        [DataMember]
        [XmlElement("Code")]
        public string sCode { get; set; }
    }
}
