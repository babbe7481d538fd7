/*
 * XML shape of a ForecastDetails block: an Lst element whose Data children each become an
 * ItmCategForecastEntity.
 */
namespace ZenraDor.Entities.ItmCategForecast.Message
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using ZenraDor.Entities.ItmCategForecast.Entity;

    [XmlType("ForecastDetails")]
    public class ItmCategForecastDetailsMessage
    {
        [XmlArray("Lst")]
        [XmlArrayItem("Data")]
        public List<ItmCategForecastEntity> listData { get; set; }
    }
} 
