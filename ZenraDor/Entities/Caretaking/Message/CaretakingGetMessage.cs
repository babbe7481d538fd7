/*
 * Get message of XML type "CtMess" carrying one CaretakingEntity in a "Caretaking" element.
 */
using System.Xml.Serialization;
using ZenraDor.Entities.Caretaking.Entity;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.Caretaking.Message
{
    [XmlType("CtMess")]
    public class CaretakingGetMessage : BasicGetMessage
    {
        [XmlElement("Caretaking")]
        public CaretakingEntity CaretakingEntity { get; set; }
    }
}
