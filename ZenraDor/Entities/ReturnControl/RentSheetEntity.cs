/*
 * One rent sheet as read from a fiche XML element: its code, index, customer surname and name
 * (client and prenom elements), and a boolean IsSameThanPrevItm read from MemeFL. It appears both
 * as items of ReturnControlEntity.RentSheets and as the FL element of ReturnControlItmEntity. Each
 * setter compares with the stored value and calls OnPropertyChanged with the property name as a
 * string literal only on a change.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.ReturnControl
{
    [XmlType("fiche")]
    public class RentSheetEntity : BaseEntity
    {
        #region Attributes
        private string rentSheetCode;
        private string rentSheetIndice;
        private string customerSurname;
        private string customerName;
        private bool isSameThanPrevItm;
        #endregion

        #region Constructor
        public RentSheetEntity()
        {
        }
        #endregion

        #region Accessors and mutators
        /// <summary>
        /// Element names here are lower case (codeFiche, indiceFiche, client, prenom) while MemeFL
        /// is mixed case; XML name matching is case-sensitive, so each must match the incoming
        /// message exactly.
        /// </summary>
        [DataMember]
        [XmlElement("codeFiche")]
        public string RentSheetCode
        {
            get
            {
                return rentSheetCode;
            }
            set
            {
                if (rentSheetCode != value)
                {
                    rentSheetCode = value;
                    OnPropertyChanged("RentSheetCode");
                }
            }
        }

        /// <summary>
        /// RentSheetIndice is kept as a string, so no numeric parsing or range check happens here.
        /// </summary>
        [DataMember]
        [XmlElement("indiceFiche")]
        public string RentSheetIndice
        {
            get
            {
                return rentSheetIndice;
            }

            set
            {
                if (rentSheetIndice != value)
                {
                    rentSheetIndice = value;
                    OnPropertyChanged("RentSheetIndice");
                }
            }
        }

        [DataMember]
        [XmlElement("client")]
        public string CustomerSurname
        {
            get
            {
                return customerSurname;
            }
            set
            {
                if (customerSurname != value)
                {
                    customerSurname = value;
                    OnPropertyChanged("CustomerSurname");
                }
            }
        }

        [DataMember]
        [XmlElement("prenom")]
        public string CustomerName
        {
            get
            {
                return customerName;
            }
            set
            {
                if (customerName != value)
                {
                    customerName = value;
                    OnPropertyChanged("CustomerName");
                }
            }
        }

        /// <summary>
        /// A missing MemeFL element leaves the flag at its default false on deserialization.
        /// </summary>
        [DataMember]
        [XmlElement("MemeFL")]
        public bool IsSameThanPrevItm
        {
            get
            {
                return isSameThanPrevItm;
            }

            set
            {
                if (isSameThanPrevItm != value)
                {
                    isSameThanPrevItm = value;
                    OnPropertyChanged("IsSameThanPrevItm");
                }
            }
        }
        #endregion
    }
}
