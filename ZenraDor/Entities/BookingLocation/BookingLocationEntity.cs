/*
 * Links one item booking to one location, plus an index into a log table and a link flag. Every
 * setter raises a change notification only when the value differs. The constructor goes through
 * the setters, so a new instance starts with both sub-entities created, IndexLogTable at -1 and
 * IsLinked false.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.BookingLocation.Entity;

namespace ZenraDor.Entities.BookingLocation
{
    public class BookingLocationEntity : BaseEntity
    {
        #region Members

        private ItemBookingEntity itmBooking;
        private LocationEntity location;
        [XmlElement("IndexLogTable")]
        private int indexLogTable;
        private bool isLinked;

        #endregion Members

        #region Ctors

        /// <summary>
        /// Default ctor
        /// </summary>
        public BookingLocationEntity() : base()
        {
            // Creating both sub-entities here lets callers such as BookingLocationModel read
            // ItmBooking on a fresh instance without a null check.
            ItmBooking = new ItemBookingEntity();
            Location = new LocationEntity();
            // Starts at -1, not the int default 0, so the setter's change check passes and a
            // notification is raised.
            IndexLogTable = -1;
            IsLinked = false;
        }

        #endregion Ctors

        #region Properties

        [DataMember]
        [XmlElement("ItmBooking")]
        public ItemBookingEntity ItmBooking
        {
            get
            {
                return itmBooking;
            }
            set
            {
                if (itmBooking != value)
                {
                    itmBooking = value;

                    OnPropertyChanged("ItmBooking");
                }
            }
        }
        
        [DataMember]
        [XmlElement("Location")]
        public LocationEntity Location
        {
            get
            {
                return location;
            }
            set
            {
                if (location != value)
                {
                    location = value;

                    OnPropertyChanged("Location");
                }
            }
        }

        /// <summary>
        /// With no XmlElement on the property, XmlSerializer writes it under its own name,
        /// "IndexLogTable".
        /// </summary>
        [DataMember]
        public int IndexLogTable
        {
            get
            {
                return indexLogTable;
            }
            set
            {
                if (indexLogTable != value)
                {
                    indexLogTable = value;

                    OnPropertyChanged("IndexLogTable");
                }
            }
        }

        [DataMember]
        public bool IsLinked
        {
            get
            {
                return isLinked;
            }
            set
            {
                if (isLinked != value)
                {
                    isLinked = value;

                    OnPropertyChanged("IsLinked");
                }
            }
        }
       
        #endregion Properties
    }
}
