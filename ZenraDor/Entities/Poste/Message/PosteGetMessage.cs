/*
 * Response listing PosteEntity items inside a Lst wrapper, each written as a Pst element that
 * matches PosteEntity's XML type name. It also carries the code and label of the associated poste
 * as public fields, which XmlSerializer maps to Code and Libelle.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.Poste.Message
{
    [XmlType("PstMsg")]
    public class PosteGetMessage : BasicGetMessage
    {
        #region Attributes
        [XmlArray("Lst")]
        [XmlArrayItem("Pst")]
        public List<PosteEntity> lPostes { get; set; }  

        [XmlElement("Code")]
        public string CodePosteAssociated;

        [XmlElement("Libelle")]
        public string LabelPosteAssociated;
        #endregion
    }
}
