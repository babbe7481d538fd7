/*
 * Get message of XML type "AssoBookLoc" that wraps one BookingLocationEntity in a
 * "BookingLocation" element.
 */
using System.Xml.Serialization;
using ZenraDor.Entities.BookingLocation.Entity;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.BookingLocation
{
    [XmlType("AssoBookLoc")]
    public class BookingLocationGetMessage : BasicGetMessage
    {
        [XmlElement("BookingLocation")]
        public BookingLocationEntity BookLocEntity { get; set; }
    }
}
