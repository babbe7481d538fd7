// Stand-in for the Ellevik back-end server (not available here): FixFinder, request and reply root "SizeItmPack" (the
// app's SizeItmPackPostMessage / SizeItmPackGetMessage), action GetSize with the scanned <Code> (EAN or item code).
// retour 10: the items of the pack the item is out in (code, label, category, size, sole length); Warning 1: the item
// is out in no pack; error -1: unknown item.
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class SizeItmPackHandler : IHandler
    {
        public string Root
        {
            get { return "SizeItmPack"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            if ((string)xRequest.Attribute("action") != "GetSize")
            {
                return Reply.Error(Root, -2, "Action " + (string)xRequest.Attribute("action") + " inconnue");
            }

            string sCode = ((string)xRequest.Element("Code") ?? string.Empty).Trim();
            XElement xArticle = Locations.Article(data, sCode);
            if (xArticle == null)
            {
                return Reply.Error(Root, -1, "L'article " + sCode + " n'existe pas");
            }

            XElement xLigne = Locations.LignesSorties(data, xArticle).FirstOrDefault(l => l.Attribute("pack") != null);
            if (xLigne == null)
            {
                return Reply.Warning(Root, 1, "L'article " + sCode + " n'est sorti dans aucun pack");
            }

            return Reply.Ok(Root, 10, null, new XElement("LstItms", Packs.Lignes(xLigne.Parent)
                .Where(l => (string)l.Attribute("pack") == (string)xLigne.Attribute("pack"))
                .Select(l => Locations.Article(data, (string)l.Attribute("article")))
                .Where(a => a != null)
                .Select(a => new XElement("Itm",
                    new XElement("Code", (string)a.Attribute("code")),
                    new XElement("Lib", (string)a.Attribute("libelle")),
                    new XElement("Categ", (string)a.Attribute("categorie")),
                    new XElement("Taille", (string)a.Attribute("taille")),
                    new XElement("LgSemelle", (string)a.Attribute("semelle"))))));
        }
    }
}
