/*
 * Describes an item checked during caretaking: its code, label, category code and size, all
 * strings. Each is serialized under the matching XmlElement name. Each setter follows the same
 * pattern: compare, store, then notify through BaseEntity's OnPropertyChanged only when the value
 * changed.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.Caretaking.Entity
{
    /// <summary>
    /// Article contrôlé lors du gardiennage
    /// </summary>
    public class CaretakingItemEntity : BaseEntity
    {
        #region Members

        private string code;
        private string label;
        private string categCode;
        private string size;

        #endregion Members

        #region Properties

        [DataMember]
        [XmlElement("Code")]
        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                // Ordinal value comparison: "ABC" over "ABC" is ignored, while "abc" over "ABC"
                // counts as a change and notifies.
                if (code != value)
                {
                    code = value;

                    OnPropertyChanged("Code");
                }
            }
        }

        [DataMember]
        [XmlElement("Label")]
        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                if (label != value)
                {
                    label = value;

                    OnPropertyChanged("Label");
                }
            }
        }

        [DataMember]
        [XmlElement("CategCode")]
        public string CategCode
        {
            get
            {
                return categCode;
            }
            set
            {
                if (categCode != value)
                {
                    categCode = value;

                    // The element name and the notified name are both "CategCode". A rename must
                    // change the property, the attribute and this string together, or
                    // serialization and listeners drift apart.
                    OnPropertyChanged("CategCode");
                }
            }
        }

        [DataMember]
        [XmlElement("Size")]
        public string Size
        {
            get
            {
                return size;
            }
            set
            {
                if (size != value)
                {
                    size = value;

                    // Raised after the field is set, so listeners never read the old size.
                    OnPropertyChanged("Size");
                }
            }
        }

        #endregion Properties
    }
}
