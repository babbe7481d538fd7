// Stand-in for the Ellevik back-end server (not available here): caretaking (gardiennage) look-up of an item, request
// and reply root "CtMess" (the app's CaretakingPostMessage / CaretakingGetMessage), action Get with the scanned <Code>.
// retour 10: the item is rented (its rent sheet, customer, dates and shop); Warning 12: not rented, 11: badly returned,
// 1: banalised; error -1: unknown item.
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class CtMessHandler : IHandler
    {
        public string Root
        {
            get { return "CtMess"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            if ((string)xRequest.Attribute("action") != "Get")
            {
                return Reply.Error(Root, -2, "Action " + (string)xRequest.Attribute("action") + " inconnue");
            }

            XElement xSection = data.Section("Gardiennage");
            string sCode = ((string)xRequest.Element("Code") ?? string.Empty).Trim();
            XElement xArticle = xSection.Elements("Article").FirstOrDefault(a => (string)a.Attribute("code") == sCode);
            if (xArticle == null)
            {
                return Reply.Error(Root, -1, "L'article " + sCode + " n'existe pas");
            }

            if ((string)xArticle.Attribute("banalise") == "1")
            {
                return Reply.Warning(Root, 1, "L'article " + sCode + " est banalisé");
            }

            XElement xLigne = xSection.Elements("Fiche").Elements("Ligne").FirstOrDefault(l => (string)l.Attribute("article") == sCode);
            if (xLigne == null)
            {
                return Reply.Warning(Root, 12, "L'article " + sCode + " n'est pas loué");
            }

            XElement xFiche = xLigne.Parent;
            if ((string)xLigne.Attribute("retour") == "mauvais")
            {
                return Reply.Warning(Root, 11, "L'article " + sCode + " est mal retourné sur la fiche " + (string)xFiche.Attribute("code"));
            }

            XElement xTerminal = data.Terminal(sDevice);
            string sMagasin = (string)xFiche.Attribute("magasin");

            return Reply.Ok(Root, 10, "Article loué à " + (string)xFiche.Attribute("prenom") + " " + (string)xFiche.Attribute("nom"),
                new XElement("Caretaking",
                    new XElement("Item",
                        new XElement("Code", sCode),
                        new XElement("Label", (string)xArticle.Attribute("libelle")),
                        new XElement("CategCode", (string)xArticle.Attribute("categorie")),
                        new XElement("Size", (string)xArticle.Attribute("taille"))),
                    new XElement("Customer",
                        new XElement("Name", (string)xFiche.Attribute("nom")),
                        new XElement("Surname", (string)xFiche.Attribute("prenom"))),
                    new XElement("Rentsheet",
                        new XElement("Code", (string)xFiche.Attribute("code")),
                        new XElement("Surname", (string)xLigne.Attribute("skieur") ?? (string)xFiche.Attribute("prenom")),
                        new XElement("OutDate", (string)xFiche.Attribute("sortie")),
                        new XElement("ReturnDate", (string)xFiche.Attribute("retour")),
                        new XElement("IsResa", (string)xFiche.Attribute("resa") == "1" ? "true" : "false")),
                    new XElement("Mag",
                        new XElement("Code", sMagasin),
                        new XElement("SameMag", xTerminal != null && (string)xTerminal.Attribute("magasin") == sMagasin ? "true" : "false"))));
        }
    }
}
