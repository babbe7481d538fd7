/*
 * Response of type GesClt that adds a customer code and a booking code to the common result, error
 * and warning fields.
 */
using ZenraDor.Entities.Common;
using System.Xml.Serialization;

namespace ZenraDor.Entities.CustomerDetails
{
    [XmlTypeAttribute("GesClt")]
    public class CustomerMsgResponse : BasicGetMessage
    {
        [XmlElement("code")]
        public string CustomerCode { get; set; }
        [XmlElement("bookingCode")]
        public string BookingCode { get; set; }

        public CustomerMsgResponse()
        {
        }
    }
}
