/*
 * One Detail row of a rent sheet. It pairs the customer surname and a CodeEE step code with a
 * nested Pack and Itm, each read from its own child element. The constructor fills every nested
 * object and sets the step code to -1, so a fresh row is never null inside.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.AttachEmptyPackDetail.Entity
{
    [XmlType("Detail")]
    public class AttachEmptyPackDetailEntity : BaseEntity
    {
        private string surname;
        [XmlElement("Surname")]
        [DataMember]
        public string Surname
        {
            get { return surname; }
            set
            {
                if (surname == value)
                    return;

                surname = value;
                OnPropertyChanged("Surname");
            }
        }

        /// <summary>
        /// When the CodeEE element is absent, the value set by the constructor remains: -1.
        /// </summary>
        private long codeEtapeEnregistre;
        [XmlElement("CodeEE")]
        [DataMember]
        public long CodeEtapeEnregistre
        {
            get { return codeEtapeEnregistre; }
            set
            {
                if (codeEtapeEnregistre == value)
                    return;

                codeEtapeEnregistre = value;
                OnPropertyChanged("CodeEtapeEnregistre");
            }
        }

        /// <summary>
        /// This plain auto-property raises no notification. With no XmlElement attribute,
        /// XmlSerializer uses the property name as its element name.
        /// </summary>
        public bool IsAssoDone { get; set; }

        private AttachEmptyPackDetailPackEntity packEntity;
        [XmlElement("Pack")]
        [DataMember]
        public AttachEmptyPackDetailPackEntity PackEntity
        {
            get { return packEntity; }
            set
            {
                // The comparison is by reference, so assigning a different object with the same
                // contents still raises a notification.
                if (packEntity == value)
                    return;

                packEntity = value;
                OnPropertyChanged("PackEntity");
            }
        }

        private AttachEmptyPackDetailItmEntity itmEntity;
        [XmlElement("Itm")]
        [DataMember]
        public AttachEmptyPackDetailItmEntity ItmEntity
        {
            get { return itmEntity; }
            set
            {
                if (itmEntity == value)
                    return;

                itmEntity = value;
                OnPropertyChanged("ItmEntity");
            }
        }

        /// <summary>
        /// The constructor sets the backing fields directly, so it raises no notifications.
        /// </summary>
        public AttachEmptyPackDetailEntity()
        {
            this.IsAssoDone = false;
            // The step code starts at -1 rather than 0.
            this.codeEtapeEnregistre = -1;
            // Creating the nested objects up front means code such as PackEntity.CategoryCode does
            // not hit null on a new row.
            this.packEntity = new AttachEmptyPackDetailPackEntity();
            this.itmEntity = new AttachEmptyPackDetailItmEntity();
        }
    }
}
