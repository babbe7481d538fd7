/*
 * Request message carrying one code, sent as the Code element under the RentSheet type name.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common.Message;

namespace ZenraDor.Entities.RentSheet.Message
{
    [XmlType("RentSheet")]
    public class RentSheetPostMessage : BasicPostMessageXmlSerializer
    {
        #region Attributes
        private string scode;
        #endregion

        #region Acessors and Mutators
        [DataMember]
        [XmlElement("Code")]
        public string sCode
        {
            get { return scode; }
            // The setter assigns unconditionally and calls no change notification.
            set { scode = value; }
        }
        #endregion
    }
}
