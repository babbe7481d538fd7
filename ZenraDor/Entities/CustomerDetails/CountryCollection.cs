/*
 * Response listing countries, each a code and name read from code and libelle, under
 * Countries/CountryItem, with an optional error element named erreur.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.CustomerDetails
{
    [XmlTypeAttribute("CountryCollection")]
    public class CountryCollection
    {
        public CountryCollection()
        {
        }

        [XmlArray("Countries"), XmlArrayItem("CountryItem")]
        public List<CountryEntity> Countries { get; set; }

        // Error management
        [XmlElement("erreur")]
        public ErrorEntity ReturnedError { get; set; }

        public bool HasError
        {
            // An error element with an empty or missing numero does not count, so such a response
            // is treated as successful. Countries stays null when its element is absent.
            get { return ReturnedError != null && !string.IsNullOrEmpty(ReturnedError.Code); }
        }
    }

    [XmlTypeAttribute("CountryItem")]
    public class CountryEntity
    {
        [XmlElement("code")]
        public string Code { get; set; }
        [XmlElement("libelle")]
        public string Name { get; set; }

        public CountryEntity()
        {
        }

    }

}
