/*
 * Post message of XML type "AssoBookLoc" that sends a booking code, a location code and a
 * log-table index. Unlike the entities, its setters raise no change notifications; they only store
 * the value.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.BookingLocation.Message
{
    [XmlType("AssoBookLoc")]
    public class BookingLocationPostMessage : BasicPostMessage
    {
        #region Members

        private string bookingCode;
        private string locationCode;
        [XmlElement("IndexLogTable")]
        private int indexLogTable;

        #endregion Members

        #region Propreties

        [DataMember]
        [XmlElement("BookingCode")]
        public string BookingCode
        {
            get { return bookingCode; }
            set
            {
                if (bookingCode != value)
                {
                    bookingCode = value;
                }
            }
        }

        [DataMember]
        [XmlElement("LocationCode")]
        public string LocationCode
        {
            get { return locationCode; }
            set
            {
                if (locationCode != value)
                {
                    locationCode = value;
                }
            }
        }

        /// <summary>
        /// With no XmlElement, XmlSerializer writes it as "IndexLogTable". Nothing sets it at
        /// construction, so it starts at the int default 0, unlike the -1 in BookingLocationEntity.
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
                }
            }
        }

        #endregion Properties
    }
}
