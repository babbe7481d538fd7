// Stand-in for the Ellevik back-end server (not available here): the quick exchange ("Echange rapide"), request and
// reply root "PoiEch" (the app's ExchangePostMessage / ExchangeGetMessage). "retour": the incoming item eanRetour and
// its rent sheet (or the list of its sheets); "sortie": on the sheet codeFiche, the line of eanRetour takes the
// outgoing item eanSorti. A refusal is sent in <msg>, an unknown item in <erreur>.
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class PoiEchHandler : IHandler
    {
        public string Root
        {
            get { return "PoiEch"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            string sEanRetour = (string)xRequest.Element("eanRetour");
            XElement xRetour = Locations.Article(data, sEanRetour);
            if (xRetour == null)
            {
                return Erreur(1, "L'article " + sEanRetour + " n'existe pas");
            }

            XElement[] lignes = Locations.LignesSorties(data, xRetour).ToArray();
            switch ((string)xRequest.Attribute("action"))
            {
                case "retour":
                    if (lignes.Length == 0)
                    {
                        return Refus("L'article " + sEanRetour + " n'est sorti sur aucune fiche de location");
                    }

                    if (lignes.Length > 1)
                    {
                        return new XElement(Root, new XElement("retour", 1), Article(xRetour),
                            new XElement("lstFiches", lignes.Select(l => new XElement("fiche", Fiche(data, l)))));
                    }

                    string sOuverte = Locations.MessageOuverte(data, lignes[0].Parent);
                    if (sOuverte != null)
                    {
                        return Refus(sOuverte + " Echange impossible");
                    }

                    return new XElement(Root, new XElement("retour", 1), Article(xRetour), Fiche(data, lignes[0]));

                case "sortie":
                    string sEanSorti = (string)xRequest.Element("eanSorti");
                    string sCodeFiche = (string)xRequest.Element("codeFiche");
                    XElement xSorti = Locations.Article(data, sEanSorti);
                    if (xSorti == null)
                    {
                        return Erreur(1, "L'article " + sEanSorti + " n'existe pas");
                    }

                    XElement xLigne = lignes.FirstOrDefault(l => (string)l.Parent.Attribute("code") == sCodeFiche);
                    if (xLigne == null)
                    {
                        return Refus("L'article " + sEanRetour + " n'est pas sorti sur la fiche de location " + sCodeFiche);
                    }

                    XElement xFiche = xLigne.Parent;
                    string sOuverteFiche = Locations.MessageOuverte(data, xFiche);
                    if (sOuverteFiche != null)
                    {
                        return Refus(sOuverteFiche + " Echange impossible");
                    }

                    XElement xDejaSorti = Locations.LignesSorties(data, xSorti).FirstOrDefault();
                    if (xDejaSorti != null)
                    {
                        return Refus("L'article " + sEanSorti + " est déjà sorti sur la fiche de location " + (string)xDejaSorti.Parent.Attribute("code"));
                    }

                    xLigne.SetAttributeValue("article", (string)xSorti.Attribute("ean"));
                    return new XElement(Root, new XElement("retour", 1), Article(xSorti),
                        new XElement("codeFiche", (string)xFiche.Attribute("code")),
                        new XElement("indiceFiche", (string)xFiche.Attribute("indice")),
                        string.IsNullOrEmpty((string)xFiche.Attribute("commentaire")) ? null : new XElement("msgFiche", (string)xFiche.Attribute("commentaire")),
                        string.IsNullOrEmpty((string)xSorti.Attribute("rebut")) ? null : new XElement("msgRebut", (string)xSorti.Attribute("rebut")),
                        string.IsNullOrEmpty((string)xSorti.Attribute("entretien")) ? null : new XElement("msgEntretien", (string)xSorti.Attribute("entretien")));

                default:
                    return Erreur(-1, "Action " + (string)xRequest.Attribute("action") + " inconnue");
            }
        }

        #region Méthodes
        private XElement Erreur(int iNumero, string sMessage)
        {
            return new XElement(Root, new XElement("erreur", new XElement("numero", iNumero), new XElement("message", sMessage)));
        }

        private XElement Refus(string sMessage)
        {
            return new XElement(Root, new XElement("retour", 0), new XElement("msg", sMessage));
        }

        /// <summary>
        /// L'article : code, libellé, taille, catégorie
        /// </summary>
        private static XElement[] Article(XElement xArticle)
        {
            return new[]
            {
                new XElement("code", (string)xArticle.Attribute("code")),
                new XElement("lib", (string)xArticle.Attribute("libelle")),
                new XElement("taille", (string)xArticle.Attribute("taille")),
                new XElement("categ", (string)xArticle.Attribute("categorie"))
            };
        }

        /// <summary>
        /// La fiche de location d'une ligne : code, indice, client, prénom de la ligne
        /// </summary>
        private static XElement[] Fiche(EllevikData data, XElement xLigne)
        {
            return new[]
            {
                new XElement("codeFiche", (string)xLigne.Parent.Attribute("code")),
                new XElement("indiceFiche", (string)xLigne.Parent.Attribute("indice")),
                new XElement("client", Locations.NomClient(data, xLigne.Parent)),
                new XElement("prenom", (string)xLigne.Attribute("prenom"))
            };
        }
        #endregion
    }
}
