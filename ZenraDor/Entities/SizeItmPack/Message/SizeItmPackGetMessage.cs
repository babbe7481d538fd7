/*
 * Response message that extends BasicGetMessage with a list of items, read under the XML type
 * SizeItmPack from an LstItms element that holds one Itm element per SizeItmPackEntity.
 */
using ZenraDor.Entities.Common;
using System.Collections.Generic;
using System.Runtime.Serialization; using System.Xml.Serialization;

namespace ZenraDor.Entities.SizeItmPack.Message
{
    [XmlType("SizeItmPack")]
    public class SizeItmPackGetMessage : BasicGetMessage
    {
        [XmlArray(ElementName = "LstItms")]
        [XmlArrayItem(ElementName = "Itm")]
        [DataMember(Name = "listItms")]
        public List<SizeItmPackEntity> listItms { get; set; }
    }
}
