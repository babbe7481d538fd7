// Stand-in for the Ellevik back-end server (not available here): a following card put on a skiman sheet, request root
// "LinkFollowingCard" (codeSkiman or codeFicheSkiman, idCarte, codeClient, xmlMainTag), reply root = xmlMainTag (PoiRes
// or PoiSor). An unknown card or sheet, or a card already on another sheet, gets a bare &lt;erreur&gt; reply.
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class LinkFollowingCardHandler : IHandler
    {
        public string Root
        {
            get { return "LinkFollowingCard"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            string sCodeFiche = Accueil.Field(xRequest, "codeFicheSkiman");
            if (sCodeFiche.Length == 0)
            {
                sCodeFiche = Accueil.Field(xRequest, "codeSkiman");
            }

            string sCarte = Accueil.Field(xRequest, "idCarte");
            XElement xFiche = Accueil.Fiche(data, sCodeFiche);
            if (xFiche == null || (string)xFiche.Attribute("etat") != "ouverte")
            {
                return Accueil.Erreur(-1, "Fiche skiman " + sCodeFiche + " inconnue ou déjà validée");
            }

            if (Accueil.Find(data, "CartesSuiveuses", "code", sCarte) == null)
            {
                return Accueil.Erreur(-2, "Carte suiveuse " + sCarte + " inconnue");
            }

            XElement xAutre = Accueil.Section(data).Element("FichesSkiman").Elements("Fiche")
                .FirstOrDefault(f => f != xFiche && (string)f.Attribute("carte") == sCarte);
            if (xAutre != null)
            {
                return Accueil.Erreur(-3, "La carte suiveuse " + sCarte + " suit déjà la fiche skiman " + (string)xAutre.Attribute("code"));
            }

            xFiche.SetAttributeValue("carte", sCarte);
            if (Accueil.Field(xRequest, "codeClient").Length > 0)
            {
                xFiche.SetAttributeValue("client", Accueil.Field(xRequest, "codeClient"));
            }

            string sRoot = Accueil.Field(xRequest, "xmlMainTag");
            return new XElement(sRoot.Length > 0 ? sRoot : "PoiSor",
                new XElement("retour", 1),
                new XElement(sRoot == "PoiRes" ? "codeFicheSkiman" : "codeSkiman", sCodeFiche));
        }
    }
}
