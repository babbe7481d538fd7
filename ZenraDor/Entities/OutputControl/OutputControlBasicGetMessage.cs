/*
 * Carries a single returned code string, read from and written to the XML element codeSkiman.
 * OutputControlEntity uses this type for both its suppr and valide elements, and the setter raises
 * ReturnedCode only when the string changes.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.OutputControl
{
    public class OutputControlBasicGetMessage : BaseEntity
    {
        string returnedCode;

        public OutputControlBasicGetMessage()
        {
        }

        #region Property

        [XmlElement(ElementName = "codeSkiman")]
        [DataMember(Name = "returnedCode")]
        public string ReturnedCode
        {
            get
            {
                return this.returnedCode;
            }
            set
            {
                if (this.returnedCode != value)
                {
                    this.returnedCode = value;
                    OnPropertyChanged("ReturnedCode");
                }
            }
        }
        #endregion
    }
}
