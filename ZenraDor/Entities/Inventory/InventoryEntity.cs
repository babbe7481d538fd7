/*
 * Represents one inventory header with its code, shop, type, activation date, server id, item
 * count and state flags, kept as a persisted entity that raises property-change notifications.
 * Instances come from defaults, from another entity with an explicit validity, or from an
 * InventoryModel. The type is stored as a string: CurrentInventoryType reads it as a coarse Sale,
 * Rent or Unknown value and writes a string code from an enum. RawDate drives ActivationDate,
 * because each change of the raw text re-parses the date, while setting ActivationDate alone
 * leaves RawDate as it was.
 */
namespace ZenraDor.Entities.Inventory
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using ZenraDor.Entities.Common;
    using ZenraDor.Entities.Inventory.Enum;
    using ZenraDor.Entities.Inventory.Model;

    [XmlType("InventoryEntity")]
    public class InventoryEntity : BaseDbEntity
    {
        private int code;

        /// <summary>
        /// Raw type code, the only stored form of the inventory type, since CurrentInventoryType
        /// has no field of its own.
        /// </summary>
        private string currentInventoryTypeStr;

        private string shopName;

        private string codeMag;

        /// <summary>
        /// Text form of the activation date; see RawDate for how it feeds activationDate.
        /// </summary>
        private string rawDate;

        private DateTime? activationDate;

        private string serverId;

        private int nbrItems;

        private bool isLoaded;

        private bool isSynchronized;

        private bool isValid;

        /// <summary>
        /// Code -1 with IsSynchronized and IsValid true; the date and type strings stay null, so
        /// ActivationDate is null and CurrentInventoryType reads Unknown.
        /// </summary>
        public InventoryEntity()
        {
            this.Code = -1;
            this.IsLoaded = false;
            this.IsSynchronized = true;
            this.IsValid = true;
        }

        /// <summary>
        /// Copies the type string rather than the enum, so a detailed code such as VZO survives the
        /// copy. It copies RawDate, which re-parses ActivationDate instead of copying it. IsValid
        /// comes from the argument and is true unless the caller passes false.
        /// </summary>
        public InventoryEntity(InventoryEntity invToCopy, bool validInv = true)
        {
            this.Id = invToCopy.Id;
            this.EllevikId = invToCopy.EllevikId;
            this.Code = invToCopy.Code;
            this.RawDate = invToCopy.RawDate;
            this.CodeMag = invToCopy.CodeMag;
            this.ShopName = invToCopy.ShopName;
            this.CurrentInventoryTypeStr = invToCopy.CurrentInventoryTypeStr;
            this.NbrItems = invToCopy.NbrItems;
            this.ServerId = invToCopy.ServerId;
            this.IsLoaded = invToCopy.IsLoaded;
            this.IsSynchronized = invToCopy.IsSynchronized;
            this.IsValid = validInv;
        }

        /// <summary>
        /// A model code that Convert.ToInt32 cannot convert throws here, after only the two ids
        /// have been set.
        /// </summary>
        public InventoryEntity(InventoryModel inventorySource)
        {
            this.Id = -1;
            this.EllevikId = -1;
            this.Code = Convert.ToInt32(inventorySource.Code);
            this.RawDate = inventorySource.ActivationDate;
            this.CodeMag = inventorySource.CodeMag;
            this.ShopName = inventorySource.ShopName;
            // Goes through the enum setter: a model type of Sale stores Vente, Rent stores Loc and
            // VPS stores VPS, while Unknown leaves the string null.
            this.CurrentInventoryType = inventorySource.InventoryType;
            this.NbrItems = inventorySource.NbrItems;
            this.ServerId = inventorySource.ServerId;
            this.IsLoaded = inventorySource.IsLoaded;
            this.IsSynchronized = inventorySource.IsSynchronized;
            this.IsValid = true;
        }

        [DataMember]
        [XmlElement("Code")]
        public int Code
        {
            get
            {
                return this.code;
            }

            set
            {
                if (this.code != value)
                {
                    this.code = value;
                    this.OnPropertyChanged("Code");
                }
            }
        }

        [DataMember]
        [XmlElement("StrType")]
        public string CurrentInventoryTypeStr
        {
            get
            {
                return this.currentInventoryTypeStr;
            }

            set
            {
                if (this.currentInventoryTypeStr != value)
                {
                    this.currentInventoryTypeStr = value;
                    this.OnPropertyChanged("CurrentInventoryTypeStr");
                }
            }
        }

        /// <summary>
        /// Reading collapses the detailed codes: VPS, VRC, VZO and Vente give Sale; LPO, LIN and
        /// Loc give Rent; anything else, including null or a different letter case, gives Unknown.
        /// So setting VRC and reading it back yields Sale, not VRC.
        /// </summary>
        [DataMember]
        [XmlElement("enumType")]
        public InventoryType CurrentInventoryType
        {
            get
            {
                var value = InventoryType.Unknown;
                if (this.CurrentInventoryTypeStr == "VPS")
                {
                    value = InventoryType.Sale;
                }
                else if (this.CurrentInventoryTypeStr == "VRC")
                {
                    value = InventoryType.Sale;
                }
                else if (this.CurrentInventoryTypeStr == "VZO")
                {
                    value = InventoryType.Sale;
                }
                else if (this.CurrentInventoryTypeStr == "LPO")
                {
                    value = InventoryType.Rent;
                }
                else if (this.CurrentInventoryTypeStr == "LIN")
                {
                    value = InventoryType.Rent;
                }
                else if (this.CurrentInventoryTypeStr == "Loc")
                {
                    value = InventoryType.Rent;
                }
                else if (this.CurrentInventoryTypeStr == "Vente")
                {
                    value = InventoryType.Sale;
                }

                return value;
            }

            set
            {
                // Writes the matching string code through CurrentInventoryTypeStr, which notifies
                // only on a change. CurrentInventoryType is then notified on every set, even when
                // nothing changed.
                switch (value)
                {
                    case InventoryType.VPS:
                        this.CurrentInventoryTypeStr = "VPS";
                        break;
                    case InventoryType.VRC:
                        this.CurrentInventoryTypeStr = "VRC";
                        break;
                    case InventoryType.VZO:
                        this.CurrentInventoryTypeStr = "VZO";
                        break;
                    case InventoryType.LPO:
                        this.CurrentInventoryTypeStr = "LPO";
                        break;
                    case InventoryType.LIN:
                        this.CurrentInventoryTypeStr = "LIN";
                        break;
                    case InventoryType.Rent:
                        this.CurrentInventoryTypeStr = "Loc";
                        break;
                    case InventoryType.Sale:
                        this.CurrentInventoryTypeStr = "Vente";
                        break;
                    // Unknown and any value not listed keep the current string, so the getter
                    // keeps returning the previous type.
                    default:
                        break;
                }

                this.OnPropertyChanged("CurrentInventoryType");
            }
        }

        [DataMember]
        [XmlElement("ShopName")]
        public string ShopName
        {
            get
            {
                return this.shopName;
            }

            set
            {
                if (this.shopName != value)
                {
                    this.shopName = value;
                    this.OnPropertyChanged("ShopName");
                }
            }
        }

        [DataMember]
        [XmlElement("CodeMag")]
        public string CodeMag
        {
            get
            {
                return this.codeMag;
            }

            set
            {
                if (this.codeMag != value)
                {
                    this.codeMag = value;
                    this.OnPropertyChanged("CodeMag");
                }
            }
        }

        [DataMember]
        [XmlElement("ActivationDateRaw")]
        public string RawDate
        {
            get
            {
                return this.rawDate;
            }

            // The raw text is stored and notified before parsing. Null or empty clears
            // ActivationDate. Other text is parsed with French culture, day before month, so a
            // string that Convert.ToDateTime rejects throws FormatException with RawDate already
            // updated and ActivationDate still holding its old value.
            set
            {
                if (this.rawDate != value)
                {
                    this.rawDate = value;
                    this.OnPropertyChanged("RawDate");

                    if (string.IsNullOrEmpty(value))
                    {
                        this.ActivationDate = null;
                    }
                    else
                    {
                        this.ActivationDate = Convert.ToDateTime(value, new CultureInfo("fr-FR"));
                    }
                }
            }
        }

        [DataMember]
        [XmlElement("ActivationDate")]
        public DateTime? ActivationDate
        {
            get
            {
                return this.activationDate;
            }

            set
            {
                // Setting this directly does not touch RawDate, so the two can disagree until
                // RawDate next changes.
                if (this.activationDate != value)
                {
                    this.activationDate = value;
                    this.OnPropertyChanged("ActivationDate");
                }
            }
        }

        [DataMember]
        [XmlElement("ServerId")]
        public string ServerId
        {
            get
            {
                return this.serverId;
            }

            // Unlike the other properties, ServerId stores every value and raises no change
            // notification.
            set
            {
                this.serverId = value;
            }
        }

        /// <summary>
        /// This property and the flags below have no XmlElement, so XmlSerializer uses the property
        /// names as element names.
        /// </summary>
        [DataMember]
        public int NbrItems
        {
            get
            {
                return this.nbrItems;
            }

            set
            {
                if (this.nbrItems != value)
                {
                    this.nbrItems = value;
                    this.OnPropertyChanged("NbrItems");
                }
            }
        }

        [DataMember]
        public bool IsLoaded
        {
            get
            {
                return this.isLoaded;
            }

            set
            {
                if (this.isLoaded != value)
                {
                    this.isLoaded = value;
                    this.OnPropertyChanged("IsLoaded");
                }
            }
        }

        [DataMember]
        public bool IsSynchronized
        {
            get
            {
                return this.isSynchronized;
            }

            set
            {
                if (this.isSynchronized != value)
                {
                    this.isSynchronized = value;
                    this.OnPropertyChanged("IsSynchronized");
                }
            }
        }

        /// <summary>
        /// Nothing here derives IsValid from data; the constructors set it, to true except when the
        /// copy constructor is given false.
        /// </summary>
        [DataMember]
        public bool IsValid
        {
            get
            {
                return this.isValid;
            }

            set
            {
                if (this.isValid != value)
                {
                    this.isValid = value;
                    this.OnPropertyChanged("IsValid");
                }
            }
        }
    }
}
