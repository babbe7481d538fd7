/*
 * Forecast block with category and size as text, then an Lst of Data entries laid out like
 * ForecastDetails, each deserialized into an ItmCategForecastEntity.
 */
namespace ZenraDor.Entities.ItmCategForecast.Message
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using ZenraDor.Entities.ItmCategForecast.Entity;

    [XmlType("Forecast")]
    public class ItmCategForecastMessage
    {
        [XmlElement("Categ")]
        public string sCateg { get; set; }

        [XmlElement("Size")]
        public string sSize { get; set; }

        [XmlArray("Lst")]
        [XmlArrayItem("Data")]
        public List<ItmCategForecastEntity> listData { get; set; }
    }
} 
