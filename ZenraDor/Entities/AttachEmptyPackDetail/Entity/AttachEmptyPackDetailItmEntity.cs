/*
 * Item part of a Detail, holding only the Code text from its Itm element. Its setter notifies only
 * when the text actually changes.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.AttachEmptyPackDetail.Entity
{
    [XmlType("Itm")]
    public class AttachEmptyPackDetailItmEntity : BaseEntity
    {
        private string code;
        [XmlElement("Code")]
        [DataMember]
        public string Code
        {
            get { return code; }
            set
            {
                if (code == value)
                    return;

                code = value;
                OnPropertyChanged("Code");
            }
        }
    }
}
