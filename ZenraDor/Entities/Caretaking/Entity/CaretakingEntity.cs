/*
 * Groups the four parts of one caretaking record: item, customer, rent sheet and shop, serialized
 * as "Item", "Customer", "Rentsheet" and "Mag". The constructor fills each part through its
 * setter, so a new instance starts with no null part. Each later assignment of a different value
 * raises a change notification named after the property.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using ZenraDor.Entities.Common;


namespace ZenraDor.Entities.Caretaking.Entity
{
    public class CaretakingEntity : BaseEntity
    {       
        #region Members

        private CaretakingItemEntity item;
        private CaretakingCustomerEntity customer;
        private CaretakingRentsheetEntity rentsheet;
        private CaretakingMagasin magasin;

        #endregion Members

        /// <summary>
        /// Default ctor
        /// </summary>
        public CaretakingEntity()
           
        {
            // Without an explicit base call, the parameterless BaseEntity constructor still runs
            // first, before these parts are created.
            Item = new CaretakingItemEntity();
            Customer = new CaretakingCustomerEntity();
            Rentsheet = new CaretakingRentsheetEntity();
            Magasin = new CaretakingMagasin();
        }

        #region Properties

        [DataMember]
        [XmlElement("Item")]
        public CaretakingItemEntity Item
        {
            get
            {
                return item;
            }
            set
            {
                // Any value, null included, is stored when it differs from the current one, and
                // only then is the change raised.
                if (item != value)
                {
                    item = value;

                    OnPropertyChanged("Item");
                }
            }
        }

        [DataMember]
        [XmlElement("Customer")]
        public CaretakingCustomerEntity Customer
        {
            get
            {
                return customer;
            }
            set
            {
                if (customer != value)
                {
                    customer = value;

                    OnPropertyChanged("Customer");
                }
            }
        }
        
        [DataMember]
        [XmlElement("Rentsheet")]
        public CaretakingRentsheetEntity Rentsheet
        {
            get
            {
                return rentsheet;
            }
            set
            {
                if (rentsheet != value)
                {
                    rentsheet = value;

                    OnPropertyChanged("Rentsheet");
                }
            }
        }

        /// <summary>
        /// The XML element is "Mag", while the property and its notification use the name Magasin.
        /// </summary>
        [DataMember]
        [XmlElement("Mag")]
        public CaretakingMagasin Magasin
        {
            get
            {
                return magasin;
            }
            set
            {
                if (magasin != value)
                {
                    magasin = value;

                    OnPropertyChanged("Magasin");
                }
            }
        }

        #endregion Properties        
    }    
}
