/*
 * Post message of XML type "CtMess" that sends one code, written as the "Code" element.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common.Message;

namespace ZenraDor.Entities.Caretaking.Message
{
    [XmlType("CtMess")]
    public class CaretakingPostMessage : BasicPostMessageXmlSerializer
    {
        #region Members

        private string code;

        #endregion Members

        #region Properties

        [DataMember]
        [XmlElement("Code")]
        public string Code
        {
            get { return code; }
            // Stores the value without raising a change notification, unlike the entity setters.
            set
            {
                if (code != value)
                {
                    code = value;
                }
            }
        }
    
        #endregion Properties
    }
}
