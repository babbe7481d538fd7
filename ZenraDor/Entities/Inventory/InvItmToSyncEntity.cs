/*
 * Holds one inventory line reduced to its EAN13 code and counted quantity, serialized as InvI with
 * the short E and Qt elements. The copy constructor takes Id, EllevikId, code and quantity from an
 * InventoryItemEntity and leaves out product code, size and parent links. Setters raise a change
 * notification only when the new value differs from the stored one.
 */
namespace ZenraDor.Entities.Inventory
{
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using ZenraDor.Entities.Common;
    using SQLite;

    /// <summary>
    /// Entity that describes an item (EAN13 and quantity) of an inventory not sync
    /// </summary>
    [XmlType("InvI")]
    public class InvItmToSyncEntity : BaseDbEntity
    {
        private string ean13;

        private int totalNumber;

        /// <summary>
        /// Starts with -1 in both ids, an empty code and a zero quantity.
        /// </summary>
        public InvItmToSyncEntity()
        {
            this.Id = -1;
            this.EllevikId = -1;
            this.Ean13 = "";
            this.TotalNumber = 0;
        }

        public InvItmToSyncEntity(InventoryItemEntity invItmToCopy)
        {
            this.Id = invItmToCopy.Id;
            this.EllevikId = invItmToCopy.EllevikId;
            this.Ean13 = invItmToCopy.Ean13;
            this.TotalNumber = invItmToCopy.TotalNumber;
        }

        /// <summary>
        /// Sets only code and quantity, so Id and EllevikId keep whatever BaseDbEntity gives them
        /// rather than the -1 of the default constructor.
        /// </summary>
        public InvItmToSyncEntity(string ean13ToCopy, int totalNumberToCopy)
        {
            this.Ean13 = ean13ToCopy;
            this.TotalNumber = totalNumberToCopy;
        }

        [DataMember]
        [XmlElement("E")]
        /// <summary>
        /// Gets or sets the EAN13 code
        /// </summary>
        public string Ean13
        {
            get
            {
                return this.ean13;
            }

            set
            {
                // Assigning the same code again raises no notification.
                if (this.ean13 != value)
                {
                    this.ean13 = value;
                    this.OnPropertyChanged("Ean13");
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
    }
}
