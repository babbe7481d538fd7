/*
 * Two small XML types used in return control. ReturnControlItmEntity is an item with a code and a
 * nested RentSheetEntity read from FL; it appears as Itm in ReturnControlEntity and as Itm and
 * PrevItm in ReturnControlPostMessage. ReturnControlItmNotReturned is one entry of the
 * not-returned list, with Prenom, Code and Categ strings, and its Art type name matches that
 * list's item element. All setters call OnPropertyChanged only when the value changes.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.ReturnControl
{
    /// <summary>
    /// Has no XmlType attribute, so its element name comes from the property that holds it (Itm or
    /// PrevItm).
    /// </summary>
    public class ReturnControlItmEntity : BaseEntity
    {
        #region Attributes
        RentSheetEntity rentSheet;
        private string code;
        #endregion

        #region Constructor
        public ReturnControlItmEntity()
        {
        }
        #endregion

        #region Accessors and mutators

        [DataMember]
        [XmlElement("FL")]
        public RentSheetEntity RentSheet
        {
            get { return rentSheet; }
            set
            {
                if (rentSheet != value)
                {
                    rentSheet = value;
                    OnPropertyChanged("RentSheet");
                }
            }
        }

        [DataMember]
        [XmlElement("Code")]
        public string Code
        {
            get { return code; }
            set
            {
                if (code != value)
                {
                    code = value;
                    // Code uses nameof while the other setters in this file pass string literals;
                    // both produce the same property name string.
                    OnPropertyChanged(nameof(Code));
                }
            }
        }
        #endregion
    }

    [XmlType("Art")]
    public class ReturnControlItmNotReturned : BaseEntity
    {
        #region Attributes
        private string prenom;
        private string code;
        private string categ;
        #endregion

        #region Constructor
        public ReturnControlItmNotReturned()
        {
        }
        #endregion

        #region Accessors and mutators
        [DataMember]
        [XmlElement("Prenom")]
        public string Prenom
        {
            get
            {
                return prenom;
            }
            set
            {
                if (prenom != value)
                {
                    prenom = value;
                    OnPropertyChanged("Prenom");
                }
            }
        }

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
                if (code != value)
                {
                    code = value;
                    OnPropertyChanged("Code");
                }
            }
        }

        [DataMember]
        [XmlElement("Categ")]
        public string Categ
        {
            get
            {
                return categ;
            }
            set
            {
                if (categ != value)
                {
                    categ = value;
                    OnPropertyChanged("Categ");
                }
            }
        }
        #endregion
    }
}
