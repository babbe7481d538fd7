// Stand-in for the Ellevik back-end server (not available here): the items of an inventory and their counting, request
// root "InvItm" with code = the inventory's code, reply root "InventoryItem" (the app's InventoryItemGetMessage).
// GetSale / GetRent: the items to count of a sale / rent inventory (InvI: E = EAN13, P = product code, T = size from
// the catalogue, Qt = the count Ellevik holds, B = O for a banalised item, N otherwise). SyncSale / SyncRent: the counts
// of the pocket (Itm: E, Qt, absolute quantities) are kept in the inventory. Errors: -2 unknown inventory, -3 an
// inventory of the other kind, -4 an EAN13 that is not in the inventory (nothing is changed), -5 an inventory without
// items to count.
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class InvItmHandler : IHandler
    {
        private const string ReplyRoot = "InventoryItem";

        public string Root
        {
            get { return "InvItm"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            string sAction = (string)xRequest.Attribute("action");
            if (sAction != "GetSale" && sAction != "GetRent" && sAction != "SyncSale" && sAction != "SyncRent")
            {
                return Reply.Error(ReplyRoot, -1, "Action " + sAction + " inconnue");
            }

            string sCode = (string)xRequest.Attribute("code");
            XElement xInventaire = Listes.Inventaire(data, sCode);
            if (xInventaire == null)
            {
                return Reply.Error(ReplyRoot, -2, "L'inventaire " + sCode + " n'existe pas");
            }

            bool bLocation = sAction.EndsWith("Rent");
            if (bLocation != Listes.EstLocation(xInventaire))
            {
                return Reply.Error(ReplyRoot, -3, "L'inventaire " + sCode + " n'est pas un inventaire de " + (bLocation ? "location" : "vente"));
            }

            if (sAction.StartsWith("Get"))
            {
                if (!xInventaire.Elements("Article").Any())
                {
                    return Reply.Error(ReplyRoot, -5, "L'inventaire " + sCode + " ne contient aucun article à inventorier");
                }

                return Reply.Ok(ReplyRoot, 1, null, new XElement("InvIts", xInventaire.Elements("Article").Select(a => InvI(data, a))));
            }

            XElement[] itms = xRequest.Element("Itms")?.Elements("Itm").ToArray() ?? new XElement[0];
            XElement xInconnu = itms.FirstOrDefault(i => Article(xInventaire, (string)i.Element("E")) == null);
            if (xInconnu != null)
            {
                return Reply.Error(ReplyRoot, -4, "Le code barre " + (string)xInconnu.Element("E") + " ne fait pas partie de l'inventaire " + sCode);
            }

            foreach (XElement xItm in itms)
            {
                Article(xInventaire, (string)xItm.Element("E")).SetAttributeValue("qte", (int)xItm.Element("Qt"));
            }

            return Reply.Ok(ReplyRoot, 1, null);
        }

        #region Méthodes
        private static XElement Article(XElement xInventaire, string sEan)
        {
            return xInventaire.Elements("Article").FirstOrDefault(a => (string)a.Attribute("ean") == sEan);
        }

        /// <summary>
        /// Un article à inventorier : EAN13, code produit et taille du catalogue, quantité comptée, banalisé
        /// </summary>
        private static XElement InvI(EllevikData data, XElement xArticle)
        {
            XElement xCatalogue = Listes.Article(data, (string)xArticle.Attribute("ean"));
            return new XElement("InvI",
                new XElement("E", (string)xArticle.Attribute("ean")),
                new XElement("P", (string)xCatalogue?.Attribute("produit")),
                new XElement("T", (string)xCatalogue?.Attribute("taille")),
                new XElement("Qt", (int?)xArticle.Attribute("qte") ?? 0),
                new XElement("B", (string)xCatalogue?.Attribute("banalise") ?? "N"));
        }
        #endregion
    }
}
