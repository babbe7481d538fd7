/*
 * Holds the name and surname of the customer on a caretaking item's rental record. Both are
 * serialized under the Name and Surname elements and notify through OnPropertyChanged only on an
 * actual change.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.Caretaking.Entity
{
    /// <summary>
    /// Client de la fiche de location de l'article en gardiennage
    /// </summary>
    public class CaretakingCustomerEntity : BaseEntity
    {
        #region Members

        private string name;
        private string surname;

        #endregion Members

        #region Properties

        [DataMember]
        [XmlElement("Name")]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Equal strings are skipped, so rebinding the same name sends no notification.
                if (name != value)
                {
                    name = value;

                    OnPropertyChanged("Name");
                }
            }
        }

        [DataMember]
        [XmlElement("Surname")]
        public string Surname
        {
            get
            {
                return surname;
            }
            set
            {
                if (surname != value)
                {
                    surname = value;

                    // The "Surname" string must match the property name exactly for listeners to
                    // match it.
                    OnPropertyChanged("Surname");
                }
            }
        }

        #endregion Properties
    }
}
