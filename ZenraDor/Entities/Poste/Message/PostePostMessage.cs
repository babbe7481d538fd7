/*
 * Request message that sends one code as the Code element under the PstMsg type name.
 */
using System.Xml.Serialization;
using ZenraDor.Entities.Common.Message;

namespace ZenraDor.Entities.Poste.Message
{
    [XmlType("PstMsg")]
    public class PostePostMessage : BasicPostMessageXmlSerializer
    {
        #region Attributs
        [XmlElement("Code")]
        public string code { get; set; }
        #endregion
    }

}
