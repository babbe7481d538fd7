/*
 * Forecast request whose XML type is ItmCategForecast, adding code, date and size strings to the
 * fields of BasicPostMessageXmlSerializer; all three start null until set.
 */
using ZenraDor.Entities.Common.Message;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZenraDor.Entities.ItmCategForecast.Message
{
    [XmlType("ItmCategForecast")]
    public class ItmCategForecastPostMessage : BasicPostMessageXmlSerializer
    {
        [DataMember]
        [XmlElement("Code")]
        public string Code { get; set; }

        [DataMember]
        [XmlElement("Date")]
        public string Date { get; set; }

        [DataMember]
        [XmlElement("Size")]
        public string Size { get; set; }
    }
} 
