/*
 * Holds one scanned entry of a stored list, both as a database row and as an XML ItemEntity
 * element. It points to its parent list through ParentId and keeps a second parent code from the
 * exchange. It keeps the validity state twice, as an enum and as a raw integer. The scan date is
 * likewise kept both as a DateTime and as a raw string, and nothing here converts between the two
 * forms of either value.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using SQLite;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.StoredList
{
    [XmlTypeAttribute("ItemEntity")]
    public class StoredListItemEntity : BaseDbEntity
    {
        #region Properties

        /// <summary>
        /// Marked with the SQLite Indexed attribute so that queries fetching all items of one list
        /// by ParentId can use an index.
        /// </summary>
        [XmlElement("ParentId")]
        [DataMember]
        [Indexed]
        public int ParentId
        {
            get { return parentId; }
            set { if (parentId != value) { parentId = value; OnPropertyChanged("ParentId"); } }
        }

        /// <summary>
        /// Parent identifier as sent in the exchange under Code_parent_ellevik, kept separate from
        /// the local ParentId.
        /// </summary>
        [XmlElement("Code_parent_ellevik")]
        [DataMember]
        public int ParentEllevikId
        {
            get { return parentEllevikId; }
            set { if (parentEllevikId != value) { parentEllevikId = value; OnPropertyChanged("ParentEllevikId"); } }
        }

        /// <summary>
        /// Has no XmlElement name, so it is serialised under its property name. RawCurrentState
        /// carries the Valide value and is not converted into this enum here.
        /// </summary>
        [DataMember]
        public StoredListItemState CurrentState
        {
            get { return currentState; }
            set { if (currentState != value) { currentState = value; OnPropertyChanged("CurrentState"); } }
        }

        [XmlElement("Valide")]
        [DataMember]
        public int RawCurrentState
        {
            get { return rawCurrentState; }
            set { if (rawCurrentState != value) { rawCurrentState = value; OnPropertyChanged("RawCurrentState"); } }
        }


        [XmlElement("Ean13")]
        [DataMember]
        public string Ean13
        {
            get { return ean13; }
            set { if (ean13 != value) { ean13 = value; OnPropertyChanged("Ean13"); } }
        }

        [XmlElement("DatetimeAjout")]
        [DataMember]
        public DateTime ScanDate
        {
            get { return scanDate; }
            set { if (scanDate != value) { scanDate = value; OnPropertyChanged("ScanDate"); } }
        }

        [XmlElement("Date_ajout")]
        [DataMember]
        public string ScanDateRaw
        {
            get { return scanDateRaw; }
            set { if (scanDateRaw != value) { scanDateRaw = value; OnPropertyChanged("ScanDateRaw"); } }
        }

        /// <summary>
        /// Integer count exchanged as Total; StoredListItemModel turns it into text for display.
        /// </summary>
        [XmlElement("Total")]
        [DataMember]
        public int TotalNumber
        {
            get { return totalNumber; }
            set { if (totalNumber != value) { totalNumber = value; OnPropertyChanged("TotalNumber"); } }
        }

        #endregion

        #region Fields
        private int parentId;
        private int parentEllevikId;
        private StoredListItemState currentState;
        private int rawCurrentState;
        private string ean13;
        private DateTime scanDate;
        private string scanDateRaw;
        private int totalNumber;
        #endregion
    }
}
