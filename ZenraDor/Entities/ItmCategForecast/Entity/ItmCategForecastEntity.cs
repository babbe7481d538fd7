/*
 * One forecast slot read from XML, holding the slot number, label, day and the available and
 * booked values, all as strings, plus text and background colour strings. The constructor sets
 * empty strings and sets RgbTxt to "#000000", while SlotNumber and RgbBck start null. Only RgbBck
 * lacks DataMember.
 */
namespace ZenraDor.Entities.ItmCategForecast.Entity
{
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using ZenraDor.Entities.Common;

    public class ItmCategForecastEntity : BaseEntity
    {
        public ItmCategForecastEntity()
        {
            this.SlotLabel = string.Empty;
            this.Day = string.Empty;
            this.Booked = string.Empty;
            this.Available = string.Empty;
            this.RgbTxt = "#000000";
        }

        [DataMember]
        [XmlElement("Num")]
        public string SlotNumber { get; set; }

        [DataMember]
        [XmlElement("Label")]
        public string SlotLabel { get; set; }

        [DataMember]
        [XmlElement("Date")]
        public string Day { get; set; }

        [DataMember]
        [XmlElement("Available")]
        public string Available { get; set; }

        [DataMember]
        [XmlElement("Booked")]
        public string Booked { get; set; }

        [DataMember]
        [XmlElement("RGBtxt")]
        public string RgbTxt { get; set; }
        
        [XmlElement("RGBbck")]
        public string RgbBck { get; set; }
    }
}
