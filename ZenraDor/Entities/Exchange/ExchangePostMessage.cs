/*
 * Request body of type PoiEch for an exchange, serialized with the inherited action attribute and
 * four elements: eanRetour, eanSorti, codeFiche and indiceFiche. It does not derive from
 * BaseEntity, so its setters only store values and raise no change events.
 */
using ZenraDor.Entities.Common.Message;
using ZenraDor.Entities.DebugReturnControl;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZenraDor.Entities.Exchange
{
    [XmlTypeAttribute("PoiEch")]
    public class ExchangePostMessage : BasicPostMessageXmlSerializer
    {
        #region Contructor
        public ExchangePostMessage()
        {

        }
        #endregion

        #region Properties
        /// <summary>
        /// XmlSerializer omits a string left null, so only the codes that were assigned appear as
        /// elements.
        /// </summary>
        [XmlElementAttribute("eanRetour"), DataMember]
        public string IncomingItemCode
        {
            get { return incomingItemCode; }
            set { if (incomingItemCode != value) { incomingItemCode = value; } }
        }

        [XmlElementAttribute("eanSorti"), DataMember]
        public string OutcomingItemCode
        {
            get { return outcomingItemCode; }
            set { if (outcomingItemCode != value) { outcomingItemCode = value; } }
        }

        [XmlElementAttribute("codeFiche"), DataMember]
        public string SheetCode
        {
            get { return sheetCode; }
            set { if (sheetCode != value) { sheetCode = value; } }
        }

        [XmlElementAttribute("indiceFiche"), DataMember]
        public string SheetIndex
        {
            get { return sheetIndex; }
            set { if (sheetIndex != value) { sheetIndex = value; } }
        }
        #endregion

        #region Attributes
        string incomingItemCode;
        string outcomingItemCode;
        string sheetCode;
        string sheetIndex;
        #endregion
    }
}
