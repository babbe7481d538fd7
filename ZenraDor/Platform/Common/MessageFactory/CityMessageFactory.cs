/*
 * Requests the city list for a zip code: GetCityList builds a BasicPostMessage with root GetCities
 * and passes it to the inherited SendMessage, which returns the CityCollection.
 */
using System.Collections.Generic;

using ZenraDor.Classes;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.CustomerDetails;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class CityMessageFactory : MessageFactory<BasicPostMessage, CityCollection>
    {
        public CityMessageFactory()
        { }
        public CityCollection GetCityList(string zipCode)
        {
            BasicPostMessage _PostMessageObject = BuildMessageParameter(zipCode);

            return base.SendMessage(_PostMessageObject);
        }

        private BasicPostMessage BuildMessageParameter(string zipCode)
        {
            // Parameters holds alternating name and value entries, so a zip code of 75001 yields
            // the two entries zipCode and 75001.
            return new BasicPostMessage()
            {
                Root = "GetCities",
                ActionName = string.Empty,
                Parameters = new List<string>() { "zipCode", zipCode }
            };
        }
    }
}
