/*
 * Describes one counted article of an inventory as a row of the local SQLite store, with its
 * EAN13, product and size codes, quantity and a Banalise flag. CodeInventaire and IdParent tie the
 * row to its inventory and, like Ean13, carry SQLite indexes for lookups. For XML it shares the
 * InvI type name and the E and Qt element names with InvItmToSyncEntity, and adds P, T and B.
 * Setters notify only on a real change.
 */
namespace ZenraDor.Entities.Inventory
{
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using ZenraDor.Entities.Common;
    using SQLite;

    /// <summary>
    /// Entity that describes an item of the inventory (EAN13, product and size codes and quantity)
    /// </summary>
    [XmlType("InvI")]
    public class InventoryItemEntity : BaseDbEntity
    {
        private int codeInventaire;

        private int idParent;

        private string ean13;

        private string productCode;

        private string sizeValue;

        private int totalNumber;
        
        /// <summary>
        /// The constructor leaves this unset, so it starts null and IsBanalise reads false.
        /// </summary>
        private string banalise;        //O or N

        /// <summary>
        /// IdParent and EllevikId are not set here, so IdParent starts at 0 while CodeInventaire
        /// starts at -1.
        /// </summary>
        public InventoryItemEntity()
        {
            this.Id = -1;
            this.CodeInventaire = -1;
            this.Ean13 = "";
            this.ProductCode = "";
            this.SizeValue = "";
            this.TotalNumber = 0;
        }

        [DataMember]
        [Indexed]
        /// <summary>
        /// Gets or sets references code inventaire
        /// </summary>
        public int CodeInventaire
        {
            get
            {
                return this.codeInventaire;
            }

            set
            {
                if (this.codeInventaire != value)
                {
                    this.codeInventaire = value;
                    this.OnPropertyChanged("CodeInventaire");
                }
            }
        }

        [DataMember]
        [Indexed]
        /// <summary>
        /// Gets or sets references IdBaseEntity with the parent construed inventory
        /// </summary>
        public int IdParent
        {
            get
            {
                return this.idParent;
            }

            set
            {
                if (this.idParent != value)
                {
                    this.idParent = value;
                    this.OnPropertyChanged("IdParent");
                }
            }
        }

        [DataMember]
        [Indexed]
        [XmlElement("E")]
        public string Ean13
        {
            get
            {
                return this.ean13;
            }

            set
            {
                if (this.ean13 != value)
                {
                    this.ean13 = value;
                    this.OnPropertyChanged("Ean13");
                }
            }
        }

        [DataMember]
        [XmlElement("P")]
        public string ProductCode
        {
            get
            {
                return this.productCode;
            }

            set
            {
                if (this.productCode != value)
                {
                    this.productCode = value;
                    this.OnPropertyChanged("ProductCode");
                }
            }
        }

        [DataMember]
        [XmlElement("T")]
        public string SizeValue
        {
            get
            {
                return this.sizeValue;
            }

            set
            {
                if (this.sizeValue != value)
                {
                    this.sizeValue = value;
                    this.OnPropertyChanged("SizeValue");
                }
            }
        }

        [DataMember]
        [XmlElement("Qt")]
        /// <summary>
        /// Gets or sets total item number in inventory (at a certain account state)
        /// </summary>
        public int TotalNumber
        {
            get
            {
                return this.totalNumber;
            }

            set
            {
                if (this.totalNumber != value)
                {
                    this.totalNumber = value;
                    this.OnPropertyChanged("TotalNumber");
                }
            }
        }

        [DataMember]
        [XmlElement("B")]
        public string Banalise
        {
            get
            {
                return this.banalise;
            }            

            set
            {
                if (this.banalise != value)
                {
                    this.banalise = value;
                    this.OnPropertyChanged("Banalise");
                }
            }
        }

        /// <summary>
        /// True only when Banalise is exactly "O"; "N", "o", null and empty all give false. It is
        /// read-only and raises no notification of its own, so a change of Banalise is not
        /// announced under this name.
        /// </summary>
        [DataMember]
        public bool IsBanalise
        {
            get
            {
                return (!(string.IsNullOrEmpty(Banalise)) && Banalise == "O");
            }
        }
    }
}
