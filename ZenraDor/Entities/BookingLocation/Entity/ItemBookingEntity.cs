/*
 * Carries the code, category and size of a scanned booking item as strings. Each value is
 * serialized under the element name set in its XmlElement attribute. Each setter stores a new
 * value and reports it through BaseEntity's OnPropertyChanged, but only when the value actually
 * differs.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.BookingLocation.Entity
{
    /// <summary>
    /// Article de la réservation scanné pour l'association réservation/emplacement
    /// </summary>
    public class ItemBookingEntity : BaseEntity
    {
        #region Members

        private string code;
        private string category;
        private string size;

        #endregion Members

        #region Properties

        /// <summary>
        /// Code (EAN) de l'article de la réservation
        /// </summary>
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
                // Strings compare by value, so assigning an equal string, or null over null,
                // stores nothing and sends no notification.
                if (code != value)
                {
                    code = value;

                    // The name passed must match the property name exactly, or listeners keyed on
                    // "Code" miss the change.
                    OnPropertyChanged("Code");
                }
            }
        }

        /// <summary>
        /// Catégorie de l'article
        /// </summary>
        [DataMember]
        [XmlElement("Category")]
        public string Category
        {
            get
            {
                return category;
            }
            set
            {
                // Same guard as Code: an unchanged category raises no notification.
                if (category != value)
                {
                    category = value;

                    OnPropertyChanged("Category");
                }
            }
        }

        /// <summary>
        /// Taille de l'article
        /// </summary>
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
                    // Stored before notifying, so a listener that reads Size sees the new value.
                    size = value;

                    OnPropertyChanged("Size");
                }
            }
        }

        #endregion Properties
    }
}
