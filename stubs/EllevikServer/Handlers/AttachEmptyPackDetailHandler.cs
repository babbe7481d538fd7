// Stand-in for the Ellevik back-end server (not available here): filling the empty pack elements of a rent sheet,
// request and reply root "AttachEmptyPackDetail" (the app's AttachEmptyPackDetailPostMessage /
// AttachEmptyPackDetailGetMessage), the sheet in <RSCode>, the element by <PackInd> and <IndCodeCat>.
// "GetItms": retour 10 with the sheet's empty elements (Detail: first name, registered step -1, pack, empty item).
// "CheckItm": retour 10 if the item <ItmCode> can fill the element, Warning 1 if its category is not <CategCode>.
// "AddItmToPack": the item goes out on the element, in the registered step <CodeEE> (a new one if -1); retour 10, or 11
// with the item's service or scrap warning, with the filled element. Errors: -1 unknown sheet, -2 element missing or
// already filled, -3 unknown item, -4 item already out.
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class AttachEmptyPackDetailHandler : IHandler
    {
        public string Root
        {
            get { return "AttachEmptyPackDetail"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            string sAction = (string)xRequest.Attribute("action");
            string sCodeFiche = (string)xRequest.Element("RSCode");
            XElement xFiche = Locations.Fiche(data, sCodeFiche);
            if (xFiche == null)
            {
                return Reply.Error(Root, -1, "La fiche de location " + sCodeFiche + " n'existe pas");
            }

            if (sAction == "GetItms")
            {
                return Reply.Ok(Root, 10, null, new XElement("LstDetails", Packs.ElementsVides(xFiche).Select(l => Detail(data, xFiche, l, -1))));
            }

            if (sAction != "CheckItm" && sAction != "AddItmToPack")
            {
                return Reply.Error(Root, -5, "Action " + sAction + " inconnue");
            }

            XElement xLigne = Packs.ElementsVides(xFiche).FirstOrDefault(l => (string)l.Attribute("pack") == (string)xRequest.Element("PackInd")
                && (string)l.Attribute("indCat") == (string)xRequest.Element("IndCodeCat"));
            if (xLigne == null)
            {
                return Reply.Error(Root, -2, "L'élément du pack n'existe pas sur la fiche de location " + sCodeFiche + " ou est déjà associé à un article");
            }

            string sItmCode = ((string)xRequest.Element("ItmCode") ?? string.Empty).Trim();
            XElement xArticle = Locations.Article(data, sItmCode);
            if (xArticle == null)
            {
                return Reply.Error(Root, -3, "L'article " + sItmCode + " n'existe pas");
            }

            XElement xSortie = Locations.LignesSorties(data, xArticle).FirstOrDefault();
            if (xSortie != null)
            {
                return Reply.Error(Root, -4, "L'article " + sItmCode + " est déjà sorti sur la fiche de location " + (string)xSortie.Parent.Attribute("code"));
            }

            if (sAction == "CheckItm")
            {
                string sCateg = (string)xRequest.Element("CategCode");
                if ((string)xArticle.Attribute("categorie") != sCateg)
                {
                    return Reply.Warning(Root, 1, "L'article " + sItmCode + " est de catégorie " + (string)xArticle.Attribute("categorie") + ", l'élément du pack attend la catégorie " + sCateg);
                }

                return Reply.Ok(Root, 10, null);
            }

            long lEtape = (long)xRequest.Element("CodeEE");
            if (lEtape <= 0)
            {
                lEtape = data.Root.Descendants("FicheLocation").Elements("Ligne").Select(l => (long?)l.Attribute("etape") ?? 0).DefaultIfEmpty().Max() + 1;
            }

            xLigne.SetAttributeValue("article", (string)xArticle.Attribute("ean"));
            xLigne.SetAttributeValue("etape", lEtape);

            string sAvertissement = (string)xArticle.Attribute("entretien") ?? (string)xArticle.Attribute("rebut");
            return Reply.Ok(Root, sAvertissement == null ? 10 : 11, sAvertissement, new XElement("LstDetails", Detail(data, xFiche, xLigne, lEtape)));
        }

        #region Méthodes
        /// <summary>
        /// Un élément de pack de la fiche, avec l'étape enregistrée et l'article associé (vide s'il n'y en a pas)
        /// </summary>
        private static XElement Detail(EllevikData data, XElement xFiche, XElement xLigne, long lEtape)
        {
            return new XElement("Detail",
                new XElement("Surname", (string)xLigne.Attribute("prenom")),
                new XElement("CodeEE", lEtape),
                new XElement("Pack",
                    new XElement("CategCode", (string)xLigne.Attribute("categ")),
                    new XElement("Ind", (string)xLigne.Attribute("pack")),
                    new XElement("Duration", (string)xFiche.Attribute("jours")),
                    new XElement("IndiceCodeCat", (string)xLigne.Attribute("indCat")),
                    new XElement("CodeSortie", (string)xLigne.Attribute("sortie"))),
                new XElement("Itm",
                    new XElement("Code", (string)Locations.Article(data, (string)xLigne.Attribute("article"))?.Attribute("code"))));
        }
        #endregion
    }
}
