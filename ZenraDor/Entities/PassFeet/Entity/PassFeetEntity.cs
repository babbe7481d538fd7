/*
 * Holds one person record as read from or written to XML: Name, Surname, a scan value and three
 * colour-related strings, each mapped to its own element name. Every setter follows the same
 * pattern. It skips equal values; otherwise it stores the new value and calls OnPropertyChanged
 * with nameof the property, so renaming a property keeps the notified name in step.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.PassFeet.Entity
{
    public class PassFeetEntity : BaseEntity
    {
        #region Attributes
        private string name;
        private string surname;
        private string scanFeet;
        private string rgb;
        private string rgbTxt;
        private string color;
        #endregion

        #region Constructor
        /// <summary>
        /// Only Name, Surname and ScanFeet start as empty strings. Rgb, RgbTxt and Color start as
        /// null, so code reading them must allow for null until they are set or deserialized.
        /// </summary>
        public PassFeetEntity() : base()
        {
            name      = string.Empty;
            surname   = string.Empty;
            scanFeet  = string.Empty;
        }
        #endregion

        #region Acessor and mutator
        [DataMember]
        [XmlElement("Nom")]
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        [DataMember]
        [XmlElement("Prenom")]
        public string Surname
        {
            get { return surname; }
            set
            {
                if (surname != value)
                {
                    surname = value;
                    OnPropertyChanged(nameof(Surname));
                }
            }
        }

        [DataMember]
        [XmlElement("Scanfeet")]
        public string   ScanFeet
        {
            get { return scanFeet; }
            set
            {
                if (scanFeet != value)
                {
                    scanFeet = value;
                    OnPropertyChanged(nameof(ScanFeet));
                }
            }
        }

        /// <summary>
        /// Rgb and RgbTxt are plain strings; nothing here parses or checks their format.
        /// </summary>
        [DataMember]
        [XmlElement("RGB")]
        public string Rgb
        {
            get
            {
                return rgb;
            }
            set
            {
                if (rgb != value)
                {
                    rgb = value;
                    OnPropertyChanged(nameof(Rgb));
                }
            }
        }

        [DataMember]
        [XmlElement("RGBtxt")]
        public string RgbTxt
        {
            get { return rgbTxt; }
            set
            {
                if (rgbTxt != value)
                {
                    rgbTxt = value;
                    OnPropertyChanged(nameof(RgbTxt));
                }
            }
        }

        /// <summary>
        /// This string property named Color is not the Xamarin.Forms Color type; it maps to the
        /// Couleur element and is compared as a string.
        /// </summary>
        [DataMember]
        [XmlElement("Couleur")]
        public string Color
        {
            get
            {
                return color;
            }
            set
            {
                if (color != value)
                {
                    color = value;
                    OnPropertyChanged(nameof(Color));
                }
            }
        }
        #endregion
    }
}
