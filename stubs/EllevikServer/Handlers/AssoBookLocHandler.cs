// Stand-in for the Ellevik back-end server (not available here): where the prepared items of the bookings are put,
// request and reply root "AssoBookLoc" (the app's BookingLocationPostMessage / BookingLocationGetMessage). The app
// writes this request with XmlSerializer, so its action comes as the element <ActionName> (not as the action
// attribute). A booking item (ArticleResa of the LocalisationResa section) is a line of an Accueil booking; its
// location is the line's localisation (the label of an Emplacement). Begin: the booking item is known, a line of the
// association log is opened (IndexLogTable); Associate: the item is put at a location (the log line gets it);
// UpdtAsso: the item moves to another location (a new log line).
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class AssoBookLocHandler : IHandler
    {
        public string Root
        {
            get { return "AssoBookLoc"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            XElement xSection = data.Section("LocalisationResa");
            XElement xJournal = xSection.Element("Journal");
            string sAction = (string)xRequest.Attribute("action") ?? (string)xRequest.Element("ActionName");
            string sBookingCode = (string)xRequest.Element("BookingCode");

            XElement xArticle = xSection.Elements("ArticleResa").FirstOrDefault(a => (string)a.Attribute("code") == sBookingCode);
            XElement xReservation = xArticle == null ? null : Accueil.Reservation(data, (string)xArticle.Attribute("resa"));
            XElement xLigneResa = xReservation?.Elements("Ligne").FirstOrDefault(l => (string)l.Attribute("n") == (string)xArticle.Attribute("ligne"));
            if (xLigneResa == null)
            {
                return Reply.Error(Root, -1, "L'article de résa " + sBookingCode + " n'existe pas");
            }

            string sAncien = (string)xLigneResa.Attribute("localisation");
            XElement xJournalLigne;
            switch (sAction)
            {
                case "Begin":
                    xJournalLigne = NouvelleLigne(xJournal, sBookingCode);
                    return Reply.Ok(Root, 1, string.IsNullOrEmpty(sAncien) ? null : "Article déjà localisé @" + sAncien,
                        BookingLocation(xSection, sBookingCode, xLigneResa, xJournalLigne));

                case "Associate":
                case "UpdtAsso":
                    string sLocationCode = (string)xRequest.Element("LocationCode");
                    XElement xEmplacement = xSection.Elements("Emplacement").FirstOrDefault(e => sLocationCode != null && (string)e.Attribute("code") == sLocationCode);
                    if (xEmplacement == null)
                    {
                        return Reply.Error(Root, -2, "L'emplacement " + sLocationCode + " n'existe pas");
                    }

                    string sIndex = (string)xRequest.Element("IndexLogTable");
                    xJournalLigne = xJournal.Elements("Ligne").FirstOrDefault(l => (string)l.Attribute("index") == sIndex && (string)l.Attribute("article") == sBookingCode);
                    if (xJournalLigne == null)
                    {
                        return Reply.Error(Root, -3, "La ligne " + sIndex + " du journal ne concerne pas l'article " + sBookingCode);
                    }

                    if (sAction == "UpdtAsso")
                    {
                        xJournalLigne = NouvelleLigne(xJournal, sBookingCode);
                    }

                    string sLibelle = (string)xEmplacement.Attribute("libelle");
                    xJournalLigne.SetAttributeValue("emplacement", sLocationCode);
                    xLigneResa.SetAttributeValue("localisation", sLibelle);
                    return Reply.Ok(Root, sAction == "UpdtAsso" ? 3 : 2,
                        string.IsNullOrEmpty(sAncien) || sAncien == sLibelle ? null : "Article déplacé de " + sAncien + " vers " + sLibelle,
                        BookingLocation(xSection, sBookingCode, xLigneResa, xJournalLigne));

                default:
                    return Reply.Error(Root, -4, "Action " + sAction + " inconnue");
            }
        }

        #region Méthodes
        /// <summary>
        /// Ouvre une ligne du journal des associations pour l'article
        /// </summary>
        private static XElement NouvelleLigne(XElement xJournal, string sBookingCode)
        {
            XElement xJournalLigne = new XElement("Ligne",
                new XAttribute("index", xJournal.Elements("Ligne").Count() + 1),
                new XAttribute("article", sBookingCode));
            xJournal.Add(xJournalLigne);
            return xJournalLigne;
        }

        private static XElement BookingLocation(XElement xSection, string sBookingCode, XElement xLigneResa, XElement xJournalLigne)
        {
            string sLibelle = (string)xLigneResa.Attribute("localisation");
            XElement xEmplacement = xSection.Elements("Emplacement").FirstOrDefault(e => (string)e.Attribute("libelle") == sLibelle);

            return new XElement("BookingLocation",
                new XElement("ItmBooking",
                    new XElement("Code", sBookingCode),
                    new XElement("Category", (string)xLigneResa.Attribute("categ")),
                    new XElement("Size", (string)xLigneResa.Attribute("taille"))),
                string.IsNullOrEmpty(sLibelle) ? null : new XElement("Location",
                    new XElement("Code", (string)xEmplacement?.Attribute("code")),
                    new XElement("Label", sLibelle)),
                new XElement("IndexLogTable", (string)xJournalLigne.Attribute("index")),
                new XElement("IsLinked", string.IsNullOrEmpty(sLibelle) ? "false" : "true"));
        }
        #endregion
    }
}
