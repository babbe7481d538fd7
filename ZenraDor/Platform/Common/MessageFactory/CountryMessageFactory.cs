/*
 * Fetches the country list by sending a BasicPostMessage with root GetCountries and no parameters
 * through the inherited SendMessage, and returns its CountryCollection.
 */
using System.Collections.Generic;

using ZenraDor.Classes;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.CustomerDetails;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class CountryMessageFactory : MessageFactory<BasicPostMessage, CountryCollection>
    {
        public CountryMessageFactory()
        { }

        public CountryCollection GetCountryList()
        {
            BasicPostMessage _PostMessageObject = BuildMessageParameter();

            return base.SendMessage(_PostMessageObject);
        }

        private BasicPostMessage BuildMessageParameter()
        {
            // Parameters is an empty list rather than null, so the request carries no name and
            // value pairs.
            return new BasicPostMessage()
            {
                Root = "GetCountries",
                ActionName = string.Empty,
                Parameters = new List<string>()
            };
        }
    }
}
