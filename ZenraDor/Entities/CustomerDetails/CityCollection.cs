/*
 * Response listing cities, each a zip code and name read from cp and libelle, under
 * Cities/CityItem, with an optional error element named erreur.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.CustomerDetails
{
    [XmlTypeAttribute("CityCollection")]
    public class CityCollection
    {
        public CityCollection()
        {
        }

        [XmlArray("Cities"), XmlArrayItem("CityItem")]
        public List<CityEntity> Cities { get; set; }

        // Error management
        [XmlElement("erreur")]
        public ErrorEntity ReturnedError { get; set; }

        public bool HasError
        {
            // Counts as an error only when the error element exists and its Code is non-empty.
            // Cities stays null if the Cities element was absent.
            get { return ReturnedError != null && !string.IsNullOrEmpty(ReturnedError.Code); }
        }
    }

    [XmlTypeAttribute("CityItem")]
    public class CityEntity
    {
        [XmlElement("cp")]
        public string ZipCode { get; set; }
        [XmlElement("libelle")]
        public string Name { get; set; }

        public CityEntity()
        {
        }
    }

}
