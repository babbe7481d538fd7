/*
 * Response message whose PassFeetEntity records are serialized inside a Lst wrapper element, one
 * Datas element per record; everything else comes from BasicGetMessage.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.PassFeet.Entity;

namespace ZenraDor.Entities.PassFeet.Message
{
    [XmlType("PassFeet")]
    public class PassFeetGetMessage : BasicGetMessage
    {
        #region Attributes
        #endregion

        #region Acessors and Mutators
        [XmlArray("Lst")]
        [XmlArrayItem("Datas")]
        public List<PassFeetEntity> listDatas
        {
            get; set;
        }
        #endregion
    }
}
