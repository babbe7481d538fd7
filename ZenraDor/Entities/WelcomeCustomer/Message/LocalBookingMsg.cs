/*
 * Minimal local booking record mapping a booking code, customer code and state letter from the
 * Code, Code_client and Etat elements of a Local element.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace ZenraDor.Entities.WelcomeCustomer.Message
{
    [XmlTypeAttribute("Local")]
    public class LocalBookingMsg
    {
        [XmlElement("Code")]
        [DataMember]
        public string BookingCode { get; set; }

        [XmlElement("Code_client")]
        [DataMember]
        public string CustomerCode { get; set; }

        [XmlElement("Etat")]
        [DataMember]
        public string BookingState { get; set; }
    }
}
