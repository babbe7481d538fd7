/*
 * Represents a stored list as a database row that is also exchanged as XML. The single-letter
 * state and type codes are kept as strings and exposed again as enums through converting
 * properties. The raw creation date string is parsed into CreationDate as it is set. Changing any
 * value raises OnPropertyChanged for the property concerned.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Globalization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.StoredList
{
    [XmlTypeAttribute("ListEntity")]
    public class StoredListEntity : BaseDbEntity
    {
        /// <summary>
        /// Sets IsSynchronized explicitly so a newly built list counts as not yet synchronised.
        /// </summary>
        public StoredListEntity()
        {
            IsSynchronized = false;
        }

        #region Properties

        [DataMember]
        public string CodeMag
        {
            get { return codeMag; }
            set { if (codeMag != value) { codeMag = value; OnPropertyChanged("CodeMag"); } }
        }

        [DataMember]
        public string ServerId
        {
            get { return serverId; }
            set { if (serverId != value) { serverId = value; OnPropertyChanged("ServerId"); } }
        }

        [XmlElement("Libelle")]
        [DataMember]
        public string Description
        {
            get { return description; }
            set { if (description != value) { description = value; OnPropertyChanged("Description"); } }
        }

        /// <summary>
        /// Single-letter state code as it travels over the wire; CurrentState reads and writes this
        /// same field.
        /// </summary>
        [XmlElement("Etat")]
        [DataMember]
        public string CurrentStateChar
        {
            get { return currentStateChar; }
            set { if (currentStateChar != value) { currentStateChar = value; OnPropertyChanged("CurrentStateChar"); } }
        }

        /// <summary>
        /// Getter maps "C" to Created, "D" to Available, "U" to Used and "A" to Cancel. A null,
        /// empty or any other code yields Unknown, so an unrecognised letter such as "X" reads back
        /// as Unknown while the raw code keeps "X".
        /// </summary>
        [XmlElement("EnumEtat")]
        [DataMember]
        public StoredListState CurrentState
        {
            get
            {
                StoredListState currentState = StoredListState.Unknown;
                if (String.IsNullOrEmpty(currentStateChar))
                {
                    currentState = StoredListState.Unknown;
                }
                else if (currentStateChar.CompareTo("C") == 0)
                {
                    currentState = StoredListState.Created;
                }
                else if (currentStateChar.CompareTo("D") == 0)
                {
                    currentState = StoredListState.Available;
                }
                else if (currentStateChar.CompareTo("U") == 0)
                {
                    currentState = StoredListState.Used;
                }
                else if (currentStateChar.CompareTo("A") == 0)
                {
                    currentState = StoredListState.Cancel;
                }

                return currentState;
            }
            // Writes through CurrentStateChar, so that property raises its own notification only
            // if the code actually changes. CurrentState is then notified on every set, even when
            // the value is the same. Unknown, and any other unmapped value, stores String.Empty.
            set
            {
                switch (value)
                {
                    case StoredListState.Created:
                        CurrentStateChar = "C";
                        break;
                    case StoredListState.Available:
                        CurrentStateChar = "D";
                        break;
                    case StoredListState.Used:
                        CurrentStateChar = "U";
                        break;
                    case StoredListState.Cancel:
                        CurrentStateChar = "A";
                        break;
                    default:
                        CurrentStateChar = String.Empty;
                        break;
                }
                OnPropertyChanged("CurrentState");
            }

        }

        [XmlElement("Type")]
        [DataMember]
        public string ItemTypeChar
        {
            get { return itemTypeChar; }
            set { if (itemTypeChar != value) { itemTypeChar = value; OnPropertyChanged("ItemTypeChar"); } }
        }

        /// <summary>
        /// Getter maps "V" to Sale and "L" to Rent; empty or any other code reads as Unknown.
        /// Setter works the other way and stores String.Empty for anything other than Rent or Sale,
        /// then always notifies ListType.
        /// </summary>
        [XmlElement("EnumType")]
        [DataMember]
        public StoredListType ListType
        {
            get
            {
                StoredListType listType = StoredListType.Unknown;
                if (String.IsNullOrEmpty(ItemTypeChar))
                {
                    listType = StoredListType.Unknown;
                }
                else if (ItemTypeChar.CompareTo("V") == 0)
                {
                    listType = StoredListType.Sale;
                }
                else if (ItemTypeChar.CompareTo("L") == 0)
                {
                    listType = StoredListType.Rent;
                }

                return listType;
            }
            set
            {
                switch (value)
                {
                    case StoredListType.Rent:
                        ItemTypeChar = "L";
                        break;
                    case StoredListType.Sale:
                        ItemTypeChar = "V";
                        break;
                    default:
                        ItemTypeChar = String.Empty;
                        break;
                }
                OnPropertyChanged("ListType");
            }
        }

        [XmlElement("DatetimeCreation")]
        [DataMember]
        public DateTime? CreationDate
        {
            get { return creationDate; }
            set
            {
                if (creationDate != value)
                {
                    creationDate = value;
                    OnPropertyChanged("CreationDate");
                }
            }
        }

        /// <summary>
        /// Setting a new raw value also sets CreationDate. A non-empty string is parsed with French
        /// culture rules, so "03/04/2020" means 3 April, and Convert.ToDateTime throws
        /// FormatException if it cannot be parsed. Null or empty clears CreationDate to null.
        /// </summary>
        [XmlElement("Date_creation")]
        [DataMember]
        public string CreationDateRaw
        {
            get { return creationDateRaw; }
            set
            {
                if (creationDateRaw != value)
                {
                    creationDateRaw = value;
                    OnPropertyChanged("CreationDateRaw");
                    if (!String.IsNullOrEmpty(value))
                        CreationDate = Convert.ToDateTime(value, new CultureInfo("fr-FR"));
                    else
                        CreationDate = default(DateTime?);
                }
            }
        }

        [XmlElement("DatetimeModification")]
        [DataMember]
        public DateTime ModificationDate
        {
            get { return modificationDate; }
            set
            {
                if (modificationDate != value)
                {
                    modificationDate = value;
                    OnPropertyChanged("ModificationDate");
                }
            }
        }

        /// <summary>
        /// Only stores the string and notifies; ModificationDate is set on its own and is not
        /// derived from this value.
        /// </summary>
        [XmlElement("Date_modification")]
        [DataMember]
        public string ModificationDateRaw
        {
            get { return modificationDateRaw; }
            set
            {
                if (modificationDateRaw != value)
                {
                    modificationDateRaw = value;
                    OnPropertyChanged("ModificationDateRaw");
                }
            }
        }

        [XmlElement("Synchro")]
        [DataMember]
        public bool IsSynchronized
        {
            get { return isSynchronized; }
            set { if (isSynchronized != value) { isSynchronized = value; OnPropertyChanged("IsSynchronized"); } }
        }
        #endregion

        #region Fields

        private string codeMag;
        private string serverId;
        private string description;
        private string currentStateChar;
        private string itemTypeChar;
        private DateTime? creationDate;
        private string creationDateRaw;
        private DateTime modificationDate;
        private string modificationDateRaw;
        private bool isSynchronized;
        #endregion
    }
}
