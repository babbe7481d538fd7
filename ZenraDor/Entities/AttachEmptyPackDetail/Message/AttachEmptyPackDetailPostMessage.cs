/*
 * Flat request body for one detail. It carries the sheet code, the pack index, category code and
 * per-category index, the item code, and the step code, each under its own element. The detail and
 * pack entities use different element names, so values must be copied field by field.
 */
using ZenraDor.Entities.Common.Message;
using System.Xml.Serialization;

namespace ZenraDor.Entities.AttachEmptyPackDetail.Message
{
    [XmlType("AttachEmptyPackDetail")]
    public class AttachEmptyPackDetailPostMessage : BasicPostMessageXmlSerializer
    {
        [XmlElement("RSCode")]
        public int iRentSheetCode { get; set; }

        [XmlElement("PackInd")]
        public int iPackIndice { get; set; }

        [XmlElement("CategCode")]
        public string sPackCategCode { get; set; }

        [XmlElement("IndCodeCat")]
        public int iIndiceCodeCat { get; set; }

        [XmlElement("ItmCode")]
        public string sItmCode { get; set; }

        /// <summary>
        /// The step code is a long here, matching CodeEtapeEnregistre in the detail entity.
        /// </summary>
        [XmlElement("CodeEE")]
        public long lCodeEtapeEnregistre { get; set; }
    }
}
