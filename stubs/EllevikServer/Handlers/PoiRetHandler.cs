// Stand-in for the Ellevik back-end server (not available here): the return of rented items ("Pointage retour"),
// request and reply root "PoiRet" (the app's ReturnControlPostMessage / ReturnControlEntity). No action: return the
// item of Itm/Code (on its only rent sheet, or the list of its sheets, MemeFL marking the sheet of PrevItm);
// "confirm": return it on the sheet Itm/FL; "annule": mark it out again on that sheet. Errors in <erreur>.
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class PoiRetHandler : IHandler
    {
        public string Root
        {
            get { return "PoiRet"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            XElement xItm = xRequest.Element("Itm");
            string sCode = (string)xItm?.Element("Code");
            string sCodeFiche = (string)xItm?.Element("FL")?.Element("codeFiche");
            XElement xArticle = Locations.Article(data, sCode);
            if (xArticle == null)
            {
                return Erreur(1, "L'article " + sCode + " n'existe pas");
            }

            XElement xLigne;
            switch ((string)xRequest.Attribute("action"))
            {
                case "":
                    XElement[] lignes = Locations.LignesSorties(data, xArticle).ToArray();
                    if (lignes.Length == 0)
                    {
                        return Erreur(2, "L'article " + sCode + " n'est sorti sur aucune fiche de location");
                    }

                    if (lignes.Length > 1)
                    {
                        string sPrevFiche = (string)xRequest.Element("PrevItm")?.Element("FL")?.Element("codeFiche");
                        return new XElement(Root, new XElement("lstFiches", lignes.Select(l => Fiche(data, l, sPrevFiche))));
                    }

                    return Retour(data, lignes[0], xArticle);

                case "confirm":
                    xLigne = Locations.LignesSorties(data, xArticle).FirstOrDefault(l => (string)l.Parent.Attribute("code") == sCodeFiche);
                    if (xLigne == null)
                    {
                        return Erreur(3, "L'article " + sCode + " n'est pas sorti sur la fiche de location " + sCodeFiche);
                    }

                    return Retour(data, xLigne, xArticle);

                case "annule":
                    xLigne = Locations.Fiche(data, sCodeFiche)?.Elements("Ligne")
                        .FirstOrDefault(l => (string)l.Attribute("article") == (string)xArticle.Attribute("ean") && Locations.EstRetournee(l));
                    if (xLigne == null)
                    {
                        return Erreur(4, "L'article " + sCode + " n'est pas retourné sur la fiche de location " + sCodeFiche);
                    }

                    xLigne.SetAttributeValue("retourne", "0");
                    return new XElement(Root, Reply.Ok("annule", 1, "L'article " + (string)xArticle.Attribute("code") + " est de nouveau sorti"));

                default:
                    return Erreur(-1, "Action " + (string)xRequest.Attribute("action") + " inconnue");
            }
        }

        #region Méthodes
        private XElement Erreur(int iNumero, string sMessage)
        {
            return new XElement(Root, new XElement("erreur", new XElement("numero", iNumero), new XElement("message", sMessage)));
        }

        /// <summary>
        /// Une fiche de location vue d'une de ses lignes (fiche : code, indice, client, prénom de la ligne, même fiche que l'article précédent)
        /// </summary>
        private static XElement Fiche(EllevikData data, XElement xLigne, string sPrevFiche)
        {
            XElement xFiche = xLigne.Parent;
            return new XElement("fiche",
                new XElement("codeFiche", (string)xFiche.Attribute("code")),
                new XElement("indiceFiche", (string)xFiche.Attribute("indice")),
                new XElement("client", Locations.NomClient(data, xFiche)),
                new XElement("prenom", (string)xLigne.Attribute("prenom")),
                new XElement("MemeFL", sPrevFiche != null && sPrevFiche == (string)xFiche.Attribute("code")));
        }

        /// <summary>
        /// Retourne la ligne et répond l'état de sa fiche : compteurs, feu de paiement, post-it, commentaire, articles non retournés
        /// </summary>
        private XElement Retour(EllevikData data, XElement xLigne, XElement xArticle)
        {
            xLigne.SetAttributeValue("retourne", "1");

            XElement xFiche = xLigne.Parent;
            XElement xClient = Locations.Client(data, xFiche);
            XElement[] lignes = xFiche.Elements("Ligne").ToArray();
            int iPayes = lignes.Count(l => (string)l.Attribute("paye") == "1");
            XElement[] nonRetournees = lignes.Where(l => !Locations.EstRetournee(l)).ToArray();

            return new XElement(Root,
                new XElement("Itm",
                    new XElement("Code", (string)xArticle.Attribute("code")),
                    new XElement("FL",
                        new XElement("codeFiche", (string)xFiche.Attribute("code")),
                        new XElement("indiceFiche", (string)xFiche.Attribute("indice")),
                        new XElement("client", Locations.NomClient(data, xFiche)),
                        new XElement("prenom", (string)xLigne.Attribute("prenom")))),
                new XElement("identite", xClient == null ? string.Empty : (string)xClient.Attribute("nom") + " " + (string)xClient.Attribute("prenom")),
                new XElement("lib", (string)xArticle.Attribute("libelle")),
                new XElement("categ", (string)xArticle.Attribute("categorie")),
                new XElement("taille", (string)xArticle.Attribute("taille")),
                new XElement("nbArtLou", lignes.Length),
                new XElement("nbArtRet", lignes.Length - nonRetournees.Length),
                new XElement("nbArtPay", iPayes),
                new XElement("feu", iPayes == lignes.Length ? 2 : iPayes == 0 ? 0 : 1),
                string.IsNullOrEmpty((string)xFiche.Attribute("postit")) ? null : new XElement("postIt", (string)xFiche.Attribute("postit")),
                string.IsNullOrEmpty((string)xFiche.Attribute("commentaire")) ? null : new XElement("comment", (string)xFiche.Attribute("commentaire")),
                string.IsNullOrEmpty((string)xArticle.Attribute("rebut")) ? null : new XElement("msgRebut", (string)xArticle.Attribute("rebut")),
                string.IsNullOrEmpty((string)xArticle.Attribute("entretien")) ? null : new XElement("msgEntretien", (string)xArticle.Attribute("entretien")),
                nonRetournees.Length == 0 ? null : new XElement("ArtsNonRet", nonRetournees.Select(l => new XElement("Art",
                    new XElement("Prenom", (string)l.Attribute("prenom")),
                    new XElement("Code", (string)Locations.Article(data, (string)l.Attribute("article"))?.Attribute("code")),
                    new XElement("Categ", (string)Locations.Article(data, (string)l.Attribute("article"))?.Attribute("categorie"))))));
        }
        #endregion
    }
}
