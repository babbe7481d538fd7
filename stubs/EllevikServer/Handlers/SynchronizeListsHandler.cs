// Stand-in for the Ellevik back-end server (not available here): synchronisation of the configured lists of a pocket,
// request root "SynchronizeLists", reply root "ReturnSynchroLists" (the app's ListCollectionGetMessage).
// SyncList: the lists (ListEntity) are created (Code_ellevik <= 0: next code, state D), updated or cancelled (Etat A)
// in the ListesDynamiques of the Listes section and echoed whole with the pocket's own Id and their Ellevik code.
// SyncDetails: the articles (ItemEntity) of synchronised lists are written to their list (Total 0: removed) and echoed
// with the pocket's Id, their line code and Valide 1 (found in the catalogue) or 0 (not found).
// retour 0 with a message: a list or a parent list the server does not hold (nothing is changed).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class SynchronizeListsHandler : IHandler
    {
        private const string ReplyRoot = "ReturnSynchroLists";

        public string Root
        {
            get { return "SynchronizeLists"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            XElement xListes = data.Section("Listes");

            switch ((string)xRequest.Attribute("action"))
            {
                case "SyncList":
                    return SyncList(xRequest.Element("Lists")?.Elements("ListEntity").ToList() ?? new List<XElement>(), xListes, data);

                case "SyncDetails":
                    return SyncDetails(xRequest.Element("Items")?.Elements("ItemEntity").ToList() ?? new List<XElement>(), xListes, data);

                default:
                    return Echec("Action " + (string)xRequest.Attribute("action") + " inconnue");
            }
        }

        #region Listes
        /// <summary>
        /// Crée, met à jour ou annule les listes reçues
        /// </summary>
        private static XElement SyncList(List<XElement> lists, XElement xListes, EllevikData data)
        {
            foreach (XElement xList in lists)
            {
                int iCode = (int?)xList.Element("Code_ellevik") ?? -1;
                if (iCode > 0 && Liste(xListes, iCode) == null)
                {
                    return Echec("La liste " + (string)xList.Element("Libelle") + " (" + iCode + ") n'existe pas dans Ellevik");
                }

                string sType = (string)xList.Element("Type");
                if ((string)xList.Element("Etat") != "A" && sType != "V" && sType != "L")
                {
                    return Echec("La liste " + (string)xList.Element("Libelle") + " n'a pas de type (Vente ou Location)");
                }
            }

            List<XElement> echo = new List<XElement>();
            foreach (XElement xList in lists)
            {
                int iCode = (int?)xList.Element("Code_ellevik") ?? -1;
                bool bAnnulee = (string)xList.Element("Etat") == "A";
                XElement xListe = iCode > 0 ? Liste(xListes, iCode) : null;

                if (xListe == null && bAnnulee)
                {
                    // Jamais synchronisée : rien à annuler dans Ellevik, la liste est renvoyée telle quelle
                    xListe = new XElement("Liste",
                        new XAttribute("code", iCode),
                        new XAttribute("type", (string)xList.Element("Type") ?? string.Empty),
                        new XAttribute("creation", Listes.Date(xList, "DatetimeCreation", "Date_creation").ToString(Listes.FormatDate)));
                }
                else if (xListe == null)
                {
                    iCode = (int)xListes.Attribute("dernierCode") + 1;
                    xListes.SetAttributeValue("dernierCode", iCode);
                    xListe = new XElement("Liste",
                        new XAttribute("code", iCode),
                        new XAttribute("etat", "D"),
                        new XAttribute("creation", Listes.Date(xList, "DatetimeCreation", "Date_creation").ToString(Listes.FormatDate)));
                    xListes.Element("ListesDynamiques").Add(xListe);
                }

                xListe.SetAttributeValue("libelle", (string)xList.Element("Libelle"));
                xListe.SetAttributeValue("magasin", (string)xList.Element("CodeMag"));
                xListe.SetAttributeValue("modification", Listes.Date(xList, "DatetimeModification", "Date_modification").ToString(Listes.FormatDate));
                if (bAnnulee)
                {
                    xListe.SetAttributeValue("etat", "A");
                }
                else
                {
                    xListe.SetAttributeValue("type", (string)xList.Element("Type"));
                }

                echo.Add(ListEntity(xListe, (string)xList.Element("Id"), data));
            }

            return Reply.Ok(ReplyRoot, 1, null, new XElement("Lists", echo));
        }

        /// <summary>
        /// La liste telle qu'Ellevik la renvoie, avec l'Id du terminal
        /// </summary>
        private static XElement ListEntity(XElement xListe, string sId, EllevikData data)
        {
            return new XElement("ListEntity",
                new XElement("Id", sId),
                new XElement("Code_ellevik", (string)xListe.Attribute("code")),
                new XElement("CodeMag", (string)xListe.Attribute("magasin")),
                new XElement("ServerId", (string)data.Serveur.Attribute("id")),
                new XElement("Libelle", (string)xListe.Attribute("libelle")),
                new XElement("Etat", (string)xListe.Attribute("etat")),
                new XElement("Type", (string)xListe.Attribute("type")),
                new XElement("Date_creation", (string)xListe.Attribute("creation")),
                new XElement("DatetimeModification", Listes.XsDate((string)xListe.Attribute("modification"))),
                new XElement("Date_modification", (string)xListe.Attribute("modification")),
                new XElement("Synchro", true));
        }

        private static XElement Liste(XElement xListes, int iCode)
        {
            return xListes.Element("ListesDynamiques").Elements("Liste").FirstOrDefault(l => (int)l.Attribute("code") == iCode);
        }
        #endregion

        #region Articles
        /// <summary>
        /// Écrit les articles reçus dans leurs listes
        /// </summary>
        private static XElement SyncDetails(List<XElement> items, XElement xListes, EllevikData data)
        {
            foreach (XElement xItem in items)
            {
                int iParent = (int?)xItem.Element("Code_parent_ellevik") ?? -1;
                XElement xListe = Liste(xListes, iParent);
                if (xListe == null || (string)xListe.Attribute("etat") == "A")
                {
                    return Echec("La liste " + iParent + " de l'article " + (string)xItem.Element("Ean13") + " n'existe pas dans Ellevik");
                }
            }

            List<XElement> echo = new List<XElement>();
            foreach (XElement xItem in items)
            {
                XElement xListe = Liste(xListes, (int)xItem.Element("Code_parent_ellevik"));
                string sEan = ((string)xItem.Element("Ean13") ?? string.Empty).Trim();
                int iTotal = (int?)xItem.Element("Total") ?? 0;
                int iCode = (int?)xItem.Element("Code_ellevik") ?? 0;
                DateTime dtAjout = Listes.Date(xItem, "DatetimeAjout", "Date_ajout");

                XElement xLigne = xListe.Elements("Ligne").FirstOrDefault(l => (iCode > 0 && (int)l.Attribute("code") == iCode) || (string)l.Attribute("ean") == sEan);
                if (xLigne == null && iTotal > 0)
                {
                    int iLigne = (int)xListes.Attribute("derniereLigne") + 1;
                    xListes.SetAttributeValue("derniereLigne", iLigne);
                    xLigne = new XElement("Ligne", new XAttribute("code", iLigne), new XAttribute("ean", sEan));
                    xListe.Add(xLigne);
                }

                if (xLigne != null)
                {
                    iCode = (int)xLigne.Attribute("code");
                    xLigne.SetAttributeValue("total", iTotal);
                    xLigne.SetAttributeValue("ajout", dtAjout.ToString(Listes.FormatDate));
                    if (iTotal <= 0)
                    {
                        xLigne.Remove();
                    }
                }

                echo.Add(new XElement("ItemEntity",
                    new XElement("Id", (string)xItem.Element("Id")),
                    new XElement("Code_ellevik", iCode),
                    new XElement("ParentId", (string)xItem.Element("ParentId")),
                    new XElement("Code_parent_ellevik", (string)xListe.Attribute("code")),
                    new XElement("Valide", Listes.Article(data, sEan) == null ? 0 : 1),
                    new XElement("Ean13", sEan),
                    new XElement("DatetimeAjout", Listes.XsDate(dtAjout.ToString(Listes.FormatDate))),
                    new XElement("Date_ajout", dtAjout.ToString(Listes.FormatDate)),
                    new XElement("Total", iTotal)));
            }

            return Reply.Ok(ReplyRoot, 1, null, new XElement("Items", echo));
        }
        #endregion

        /// <summary>
        /// Réponse d'échec lue par l'application (retour différent de 1 et message)
        /// </summary>
        private static XElement Echec(string sMessage)
        {
            return Reply.Ok(ReplyRoot, 0, sMessage);
        }
    }
}
