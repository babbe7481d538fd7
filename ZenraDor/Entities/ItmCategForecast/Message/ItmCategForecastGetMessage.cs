/*
 * Response that adds a Forecast block and a ForecastDetails block to BasicGetMessage; either field
 * stays null when its element is absent.
 */
namespace ZenraDor.Entities.ItmCategForecast.Message
{
    using ZenraDor.Entities.Common;
    using System.Xml.Serialization;

    [XmlType("ItmCategForecastMsg")]
    public class ItmCategForecastGetMessage : BasicGetMessage
    {
        [XmlElement("Forecast")]
        public ItmCategForecastMessage forecastMsg;

        [XmlElement("ForecastDetails")]
        public ItmCategForecastDetailsMessage forecastDetailsMsg;
    }
}
