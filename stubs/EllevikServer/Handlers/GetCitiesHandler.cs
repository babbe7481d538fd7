// Stand-in for the Ellevik back-end server (not available here): the cities of a zip code, request root "GetCities"
// (zipCode), reply root "CityCollection" (the app's CityCollection: Cities/CityItem{cp, libelle}); an unknown zip code
// gives an empty list.
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class GetCitiesHandler : IHandler
    {
        public string Root
        {
            get { return "GetCities"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            string sZip = Accueil.Field(xRequest, "zipCode");
            return new XElement("CityCollection", new XElement("Cities",
                Accueil.Section(data).Element("LstVilles").Elements("Ville")
                    .Where(v => (string)v.Attribute("cp") == sZip)
                    .Select(v => new XElement("CityItem",
                        new XElement("cp", (string)v.Attribute("cp")),
                        new XElement("libelle", (string)v.Attribute("libelle"))))));
        }
    }
}
