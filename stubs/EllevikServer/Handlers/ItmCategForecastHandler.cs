// Stand-in for the Ellevik back-end server (not available here): the 30-day forecast of an item's category and size,
// request root "ItmCategForecast", reply root "ItmCategForecastMsg" (the app's ItmCategForecastGetMessage), retour 10.
// "Get" (Code = an item): Forecast{Categ, Size, Lst/Data} one row a day from today: Booked = booking lines of that
// category and size on that day, Available = items not scrapped minus Booked. "GetDetails" (Code =
// category, Size, Date): ForecastDetails{Lst/Data} one row a pickup slot of that day. Errors: -1 unknown item or
// category, -2 unreadable date.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class ItmCategForecastHandler : IHandler
    {
        private const string ReplyRoot = "ItmCategForecastMsg";
        private const int NbJours = 30;

        public string Root
        {
            get { return "ItmCategForecast"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            string sCode = Accueil.Field(xRequest, "Code");

            switch ((string)xRequest.Attribute("action"))
            {
                case "Get":
                    XElement xArticle = Accueil.Article(data, sCode);
                    if (xArticle == null)
                    {
                        return Reply.Error(ReplyRoot, -1, "Article " + sCode + " inconnu");
                    }

                    string sCateg = (string)xArticle.Attribute("categ");
                    string sTaille = (string)xArticle.Attribute("taille");
                    int iStock = Stock(data, sCateg, sTaille);
                    return Reply.Ok(ReplyRoot, 10, "Planning " + sCateg + " " + sTaille + " : " + iStock + " article(s) en stock",
                        new XElement("Forecast",
                            new XElement("Categ", sCateg),
                            new XElement("Size", sTaille),
                            new XElement("Lst", Enumerable.Range(0, NbJours).Select(j =>
                            {
                                int iBooked = Lignes(data, sCateg, sTaille).Count(r => Accueil.Int(r.Parent, "jour") <= j && j < Accueil.Int(r.Parent, "jour") + Accueil.Int(r.Parent, "jours"));
                                return Data(j + 1, string.Empty, Accueil.Date(j), iBooked, iStock - iBooked);
                            }))));

                case "GetDetails":
                    string sSize = Accueil.Field(xRequest, "Size");
                    if (Accueil.Categorie(data, sCode) == null)
                    {
                        return Reply.Error(ReplyRoot, -1, "Catégorie " + sCode + " inconnue");
                    }

                    int? iJour = Accueil.Jour(Accueil.Field(xRequest, "Date"));
                    if (iJour == null)
                    {
                        return Reply.Error(ReplyRoot, -2, "Date " + Accueil.Field(xRequest, "Date") + " illisible");
                    }

                    // Avant le premier créneau : les réservations commencées les jours précédents
                    int iDispo = Stock(data, sCode, sSize) - Lignes(data, sCode, sSize)
                        .Count(r => Accueil.Int(r.Parent, "jour") < iJour && iJour < Accueil.Int(r.Parent, "jour") + Accueil.Int(r.Parent, "jours"));
                    List<XElement> rows = new List<XElement>();
                    foreach (XElement xCreneau in Accueil.Section(data).Element("Creneaux").Elements("Creneau"))
                    {
                        int iBooked = Lignes(data, sCode, sSize).Count(r => Accueil.Int(r.Parent, "jour") == iJour && (string)r.Parent.Attribute("creneau") == (string)xCreneau.Attribute("num"));
                        iDispo -= iBooked;
                        rows.Add(Data(Accueil.Int(xCreneau, "num"), (string)xCreneau.Attribute("libelle"), Accueil.Field(xRequest, "Date"), iBooked, iDispo));
                    }

                    return Reply.Ok(ReplyRoot, 10, "Planning " + sCode + " " + sSize + " du " + Accueil.Field(xRequest, "Date"), new XElement("ForecastDetails", new XElement("Lst", rows)));

                default:
                    return Reply.Error(ReplyRoot, -1, "Action " + (string)xRequest.Attribute("action") + " inconnue");
            }
        }

        #region Méthodes
        /// <summary>
        /// Articles d'une catégorie et d'une taille qui ne sont pas au rebut
        /// </summary>
        private static int Stock(EllevikData data, string sCateg, string sTaille)
        {
            return Accueil.Section(data).Element("Articles").Elements("Article")
                .Count(a => (string)a.Attribute("categ") == sCateg && (string)a.Attribute("taille") == sTaille && (string)a.Attribute("etat") != "rebut" && (string)a.Attribute("banalise") != "1");
        }

        /// <summary>
        /// Lignes des réservations (Ellevik et web non importées) d'une catégorie et d'une taille
        /// </summary>
        private static IEnumerable<XElement> Lignes(EllevikData data, string sCateg, string sTaille)
        {
            XElement xSection = Accueil.Section(data);
            return xSection.Element("Reservations").Elements("Reservation")
                .Concat(xSection.Element("ResasWeb").Elements("ResaWeb").Where(w => string.IsNullOrEmpty((string)w.Attribute("importee"))))
                .SelectMany(r => r.Elements("Ligne"))
                .Where(l => (string)l.Attribute("categ") == sCateg && (string)l.Attribute("taille") == sTaille);
        }

        /// <summary>
        /// Une ligne du planning, colorée selon le disponible (rouge : rien, orange : un seul, vert : plus)
        /// </summary>
        private static XElement Data(int iNum, string sLabel, string sDate, int iBooked, int iAvailable)
        {
            return new XElement("Data",
                new XElement("Num", iNum),
                new XElement("Label", sLabel),
                new XElement("Date", sDate),
                new XElement("Available", iAvailable),
                new XElement("Booked", iBooked),
                new XElement("RGBtxt", iAvailable <= 0 ? "#FFFFFF" : "#000000"),
                new XElement("RGBbck", iAvailable <= 0 ? "#E53935" : iAvailable == 1 ? "#FFB74D" : "#81C784"));
        }
        #endregion
    }
}
