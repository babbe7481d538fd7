// Stand-in for the Ellevik back-end server (not available here): the data of serving a customer, section "Accueil" of
// the data file (customers, Ellevik and web bookings with their lines, item categories and items, following cards,
// skiman sheets, countries and cities, the ski setting wizards and table, the pickup slots), shared by the handlers of
// that area. Dates are kept as days from today (jour: first day, jours: length).
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public static class Accueil
    {
        #region Attributs
        private static readonly CultureInfo ciFr = new CultureInfo("fr-FR");
        #endregion

        #region Lecture des données
        /// <summary>
        /// La section Accueil des données
        /// </summary>
        public static XElement Section(EllevikData data)
        {
            return data.Section("Accueil");
        }

        /// <summary>
        /// L'élément d'une liste de la section dont l'attribut vaut la valeur cherchée, null s'il n'existe pas
        /// </summary>
        public static XElement Find(EllevikData data, string sList, string sAttribute, string sValue)
        {
            if (string.IsNullOrEmpty(sValue))
            {
                return null;
            }

            return Section(data).Element(sList).Elements().FirstOrDefault(x => string.Equals((string)x.Attribute(sAttribute), sValue, StringComparison.OrdinalIgnoreCase));
        }

        public static XElement Client(EllevikData data, string sCode)
        {
            return Find(data, "Clients", "code", sCode);
        }

        public static XElement Reservation(EllevikData data, string sCode)
        {
            return Find(data, "Reservations", "code", sCode);
        }

        public static XElement ResaWeb(EllevikData data, string sCode)
        {
            return Find(data, "ResasWeb", "code", sCode);
        }

        public static XElement Article(EllevikData data, string sCode)
        {
            return Find(data, "Articles", "code", sCode);
        }

        public static XElement Categorie(EllevikData data, string sCode)
        {
            return Find(data, "Categories", "code", sCode);
        }

        public static XElement Fiche(EllevikData data, string sCode)
        {
            return Find(data, "FichesSkiman", "code", sCode);
        }

        /// <summary>
        /// La fiche skiman (ouverte ou validée) qui porte l'article, null s'il est libre ; un article banalisé n'est jamais porté
        /// </summary>
        public static XElement FicheOfArticle(EllevikData data, XElement xArticle)
        {
            if ((string)xArticle.Attribute("banalise") == "1")
            {
                return null;
            }

            return Section(data).Element("FichesSkiman").Elements("Fiche")
                .FirstOrDefault(f => f.Elements("Ligne").Any(l => (string)l.Attribute("article") == (string)xArticle.Attribute("code")));
        }

        /// <summary>
        /// La fiche skiman ouverte d'une réservation, null s'il n'y en a pas
        /// </summary>
        public static XElement FicheOuverte(EllevikData data, string sCodeResa)
        {
            return Section(data).Element("FichesSkiman").Elements("Fiche")
                .FirstOrDefault(f => (string)f.Attribute("etat") == "ouverte" && !string.IsNullOrEmpty(sCodeResa) && (string)f.Attribute("resa") == sCodeResa);
        }

        /// <summary>
        /// Le code magasin du terminal, null s'il n'est associé à aucun magasin
        /// </summary>
        public static string MagasinTerminal(EllevikData data, string sDevice)
        {
            return (string)data.Terminal(sDevice)?.Attribute("magasin");
        }

        /// <summary>
        /// Valeur d'un champ de la requête, vide s'il est absent
        /// </summary>
        public static string Field(XElement xRequest, string sName)
        {
            return ((string)xRequest.Element(sName) ?? string.Empty).Trim();
        }

        /// <summary>
        /// Valeur entière d'un attribut, 0 s'il est absent
        /// </summary>
        public static int Int(XElement x, string sAttribute)
        {
            int iValue;
            int.TryParse((string)x.Attribute(sAttribute), out iValue);
            return iValue;
        }

        /// <summary>
        /// La date (jj/mm/aaaa) d'un jour compté depuis aujourd'hui
        /// </summary>
        public static string Date(int iJour)
        {
            return DateTime.Today.AddDays(iJour).ToString("dd/MM/yyyy", ciFr);
        }

        /// <summary>
        /// Le jour (compté depuis aujourd'hui) d'une date jj/mm/aaaa, null si elle est illisible
        /// </summary>
        public static int? Jour(string sDate)
        {
            DateTime dtDate;
            if (!DateTime.TryParseExact(sDate, "dd/MM/yyyy", ciFr, DateTimeStyles.None, out dtDate))
            {
                return null;
            }

            return (int)(dtDate - DateTime.Today).TotalDays;
        }
        #endregion

        #region Changement des données
        /// <summary>
        /// Code suivant d'une liste : préfixe + numéro plus grand que tous ceux de la liste
        /// </summary>
        public static string NextCode(EllevikData data, string sList, string sPrefix, string sFormat)
        {
            int iMax = Section(data).Element(sList).Elements()
                .Select(x => ((string)x.Attribute("code") ?? string.Empty))
                .Where(s => s.StartsWith(sPrefix, StringComparison.Ordinal))
                .Select(s => { int i; return int.TryParse(s.Substring(sPrefix.Length), out i) ? i : 0; })
                .DefaultIfEmpty(0)
                .Max();

            return sPrefix + (iMax + 1).ToString(sFormat);
        }

        /// <summary>
        /// Ouvre une nouvelle fiche skiman
        /// </summary>
        public static XElement NewFiche(EllevikData data, string sCodeResa, string sCodeClient)
        {
            XElement xFiche = new XElement("Fiche",
                new XAttribute("code", NextCode(data, "FichesSkiman", "FS", "0000")),
                new XAttribute("etat", "ouverte"),
                new XAttribute("resa", sCodeResa ?? string.Empty),
                new XAttribute("client", sCodeClient ?? string.Empty));
            Section(data).Element("FichesSkiman").Add(xFiche);
            return xFiche;
        }

        /// <summary>
        /// Ajoute une ligne à une fiche skiman, avec l'indice suivant
        /// </summary>
        public static XElement AddLigne(XElement xFiche, XElement xArticle, string sLigneResa, string sPrenom)
        {
            int iIndice = xFiche.Elements("Ligne").Select(l => Int(l, "indice")).DefaultIfEmpty(0).Max() + 1;
            XElement xLigne = new XElement("Ligne",
                new XAttribute("indice", iIndice),
                new XAttribute("article", (string)xArticle.Attribute("code")),
                new XAttribute("ligneResa", sLigneResa ?? string.Empty),
                new XAttribute("prenom", sPrenom ?? string.Empty),
                new XAttribute("reglage", string.Empty));
            xFiche.Add(xLigne);
            return xLigne;
        }

        /// <summary>
        /// Supprime une fiche skiman : ses articles sont libérés, sa réservation redevient à servir
        /// </summary>
        public static void DeleteFiche(EllevikData data, XElement xFiche)
        {
            XElement xResa = Reservation(data, (string)xFiche.Attribute("resa"));
            if (xResa != null && (string)xResa.Attribute("etat") == "U")
            {
                xResa.SetAttributeValue("etat", "E");
            }

            xFiche.Remove();
        }

        /// <summary>
        /// Valide une fiche skiman : ses articles sont sortis, sa réservation est sortie
        /// </summary>
        public static void ValidFiche(EllevikData data, XElement xFiche)
        {
            xFiche.SetAttributeValue("etat", "validee");
            Reservation(data, (string)xFiche.Attribute("resa"))?.SetAttributeValue("etat", "O");
        }
        #endregion

        #region Réponses
        /// <summary>
        /// Réponse d'erreur nue (&lt;erreur&gt;), que l'application lit quand la réponse attendue n'est pas lisible
        /// </summary>
        public static XElement Erreur(int iNumero, string sMessage)
        {
            return new XElement("erreur", new XElement("numero", iNumero), new XElement("message", sMessage));
        }

        /// <summary>
        /// Un pays (CountryItem), null si le code est inconnu
        /// </summary>
        public static XElement CountryItem(EllevikData data, string sCode)
        {
            XElement xPays = Find(data, "LstPays", "code", sCode);
            if (xPays == null)
            {
                return null;
            }

            return new XElement("CountryItem",
                new XElement("code", (string)xPays.Attribute("code")),
                new XElement("libelle", (string)xPays.Attribute("libelle")));
        }

        /// <summary>
        /// Les données d'un client (CustomerData) depuis un client, une réservation web ou une ligne de réservation
        /// </summary>
        public static XElement CustomerData(EllevikData data, XElement xSource, string sCode)
        {
            string sEmail = (string)xSource.Attribute("email") ?? string.Empty;
            return new XElement("CustomerData",
                new XElement("CustomerCode", sCode ?? string.Empty),
                new XElement("CustomerSurname", (string)xSource.Attribute("nom") ?? string.Empty),
                new XElement("CustomerName", (string)xSource.Attribute("prenom") ?? string.Empty),
                new XElement("CustomerAddress", (string)xSource.Attribute("adresse") ?? string.Empty),
                new XElement("CustomerZipCode", (string)xSource.Attribute("cp") ?? string.Empty),
                new XElement("CustomerEmail", sEmail),
                new XElement("CustomerEmailPasseLeRegex", sEmail),
                new XElement("CustomerPhoneNumer", (string)xSource.Attribute("tel") ?? string.Empty),
                new XElement("CustomerCity", (string)xSource.Attribute("ville") ?? string.Empty),
                CountryItem(data, (string)xSource.Attribute("pays")));
        }

        /// <summary>
        /// Une ligne de résultat de recherche (BookingItem) : client (type 1), réservation Ellevik (2) ou web (3)
        /// </summary>
        public static XElement BookingItem(EllevikData data, XElement x, int iType, string sMagTerminal)
        {
            if (iType == 1)
            {
                return new XElement("BookingItem",
                    new XElement("ItemType", iType),
                    CustomerData(data, x, (string)x.Attribute("code")),
                    new XElement("Outdated", 1));
            }

            XElement xClient = iType == 2 ? Client(data, (string)x.Attribute("client")) : null;
            string sCodeMag = (string)x.Attribute("magasin");
            XElement xMagasin = data.Magasin(sCodeMag);
            int iJour = Int(x, "jour");
            int iFin = iJour + Int(x, "jours") - 1;
            bool bExpired = iFin < 0;

            return new XElement("BookingItem",
                new XElement("ItemType", iType),
                iType == 2 ? CustomerData(data, xClient, (string)xClient.Attribute("code")) : CustomerData(data, x, null),
                new XElement("BookingCode", (string)x.Attribute("code")),
                new XElement("BookingCentralCode", (string)x.Attribute("central") ?? string.Empty),
                new XElement("BookingState", (string)x.Attribute("etat") ?? "E"),
                new XElement("BookingDate", Date(iJour)),
                new XElement("idMagRef", (string)x.Attribute("idMagRef") ?? string.Empty),
                new XElement("FromDifferentMag", sMagTerminal != null && sCodeMag != sMagTerminal ? "1" : "0"),
                new XElement("CodeMag", sCodeMag),
                new XElement("LabelMag", (string)xMagasin?.Attribute("libelle") ?? sCodeMag),
                new XElement("Outdated", iJour <= 0 && !bExpired ? 0 : 1),
                new XElement("Overdated", iJour > Int(Section(data), "delaiLointain") ? 1 : 0),
                new XElement("ExpiredBooking", bExpired ? 1 : 0));
        }
        #endregion
    }
}
