/*
 * Base for XML request bodies; it writes ActionName as the action attribute on the derived type's
 * root element.
 */
using ZenraDor.Entities.Common;

using System.Xml.Serialization;

namespace ZenraDor.Entities.Common.Message
{
    public class BasicPostMessageXmlSerializer
    {
        #region Properties
        [XmlAttribute("action")]
        public string ActionName { get; set; }
        #endregion
    }
}
