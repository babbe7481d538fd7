/*
 * Response body holding the details of a rent sheet. The LstDetails array contains Detail items,
 * and each is deserialized into an AttachEmptyPackDetailEntity.
 */
using System.Xml.Serialization;
using ZenraDor.Entities.AttachEmptyPackDetail.Entity;
using System.Collections.Generic;
using ZenraDor.Entities.Common;
using System.Runtime.Serialization;

namespace ZenraDor.Entities.AttachEmptyPackDetail.Message
{
    [XmlType("AttachEmptyPackDetail")]
    public class AttachEmptyPackDetailGetMessage : BasicGetMessage
    {
        [XmlArray("LstDetails")]
        [XmlArrayItem("Detail")]
        [DataMember]
        public List<AttachEmptyPackDetailEntity> listItms { get; set; }
    }
}
