/*
 * Holds a location's code and label, serialized under the Code and Label elements. Both setters
 * notify through OnPropertyChanged only when the value differs.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.BookingLocation.Entity
{
    /// <summary>
    /// Emplacement associé à un article de réservation
    /// </summary>
    public class LocationEntity : BaseEntity
    {
        #region Members

        private string code;
        private string label;

        #endregion Members

        #region Properties

        /// <summary>
        /// Code (EAN) de l'emplacement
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
                // Value comparison: setting the same code again does nothing, which avoids
                // redundant refreshes.
                if (code != value)
                {
                    code = value;

                    OnPropertyChanged("Code");
                }
            }
        }

        /// <summary>
        /// Libellé de l'emplacement
        /// </summary>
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
                    // Assigned first, so anything reacting to the "Label" notification reads the
                    // updated label.
                    label = value;

                    OnPropertyChanged("Label");
                }
            }
        }

        #endregion Properties
    }
}
