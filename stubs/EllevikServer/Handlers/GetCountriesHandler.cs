// Stand-in for the Ellevik back-end server (not available here): the countries known by Ellevik, request root
// "GetCountries", reply root "CountryCollection" (the app's CountryCollection: Countries/CountryItem{code, libelle}).
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class GetCountriesHandler : IHandler
    {
        public string Root
        {
            get { return "GetCountries"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            return new XElement("CountryCollection", new XElement("Countries",
                Accueil.Section(data).Element("LstPays").Elements("Pays")
                    .Select(p => Accueil.CountryItem(data, (string)p.Attribute("code")))));
        }
    }
}
