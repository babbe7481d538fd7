// Stand-in for the Ellevik back-end server (not available here): deletion of an open skiman sheet, request root
// "DeleteSkimanSheet" (codeSkiman or codeFicheSkiman, xmlMainTag), reply root = xmlMainTag (PoiRes or PoiSor); its items
// are free again and its booking is back to be served. An unknown or validated sheet gets a bare &lt;erreur&gt; reply.
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class DeleteSkimanSheetHandler : IHandler
    {
        public string Root
        {
            get { return "DeleteSkimanSheet"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            string sCodeFiche = Accueil.Field(xRequest, "codeFicheSkiman");
            if (sCodeFiche.Length == 0)
            {
                sCodeFiche = Accueil.Field(xRequest, "codeSkiman");
            }

            XElement xFiche = Accueil.Fiche(data, sCodeFiche);
            if (xFiche == null || (string)xFiche.Attribute("etat") != "ouverte")
            {
                return Accueil.Erreur(-1, "Fiche skiman " + sCodeFiche + " inconnue ou déjà validée");
            }

            Accueil.DeleteFiche(data, xFiche);

            string sRoot = Accueil.Field(xRequest, "xmlMainTag");
            return new XElement(sRoot.Length > 0 ? sRoot : "PoiSor", new XElement("retour", 1));
        }
    }
}
