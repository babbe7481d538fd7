/*
 * Response that can carry one SalerEntity as a Saler element and a list of them inside Lst, each
 * item also named Saler to match SalerEntity's XML type name; either part may be absent.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.Saler.Message
{
    [XmlType("SalerMsg")]
    public class SalerGetMessage : BasicGetMessage
    {
        #region Attributs
        #endregion

        #region Accessor et Mutator
        [DataMember]
        [XmlElement("Saler")]
        public SalerEntity saler
        {
            get; set;
        }

        [XmlArray("Lst")]
        [XmlArrayItem("Saler")]
        public List<SalerEntity> lSalers { get; set; }

        #endregion
    }
}
