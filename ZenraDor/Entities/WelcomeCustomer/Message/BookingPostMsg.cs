/*
 * Booking search request, serialised as BookingSearch, carrying email, phone, a name-or-voucher
 * text and a code on top of the base post message fields.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using ZenraDor.Entities.Common.Message;

namespace ZenraDor.Entities.WelcomeCustomer.Message
{
    [XmlTypeAttribute("BookingSearch")]
    public class BookingPostMsg : BasicPostMessageXmlSerializer
    {
        [XmlElement("email")]
        [DataMember]
        public string email { get; set; }

        [XmlElement("phone")]
        [DataMember]
        public string phone { get; set; }

        [XmlElement("nameOrVoucher")]
        [DataMember]
        public string nameOrVoucher { get; set; }

        [XmlElement("Code")]
        [DataMember]
        public string sCode { get; set; }
    }
}
