// Stand-in for the Ellevik back-end server (not available here): the customer welcome search, request root
// "BookingSearch" (the app's BookingPostMsg: email, phone or nameOrVoucher; Code for the checks), reply root
// "BookingCollection" (rows BookingItem: 1 customer, 2 Ellevik booking, 3 web booking).
// Search ("" action): retour 11 = one booking found by its number, central code or voucher; 10 = search done in Ellevik
// (customers and their bookings), the web search may follow; Warning 1 = nothing typed. "web": the web bookings,
// Warning 1 = none. "check" / "checkWeb": retour 10 = can be served; 11 = web booking already imported, its Ellevik
// booking given as root BookingItem; Warning 2 = booking already out; error -1 = unknown booking.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class BookingSearchHandler : IHandler
    {
        private const string ReplyRoot = "BookingCollection";

        public string Root
        {
            get { return "BookingSearch"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            string sMagTerminal = Accueil.MagasinTerminal(data, sDevice);

            switch ((string)xRequest.Attribute("action") ?? string.Empty)
            {
                case "":
                    return Search(xRequest, data, sMagTerminal);

                case "web":
                    return SearchWeb(xRequest, data, sMagTerminal);

                case "check":
                    XElement xResa = Accueil.Reservation(data, Accueil.Field(xRequest, "Code"));
                    if (xResa == null)
                    {
                        return Reply.Error(ReplyRoot, -1, "Réservation " + Accueil.Field(xRequest, "Code") + " inconnue");
                    }

                    if ((string)xResa.Attribute("etat") == "O")
                    {
                        return Reply.Warning(ReplyRoot, 2, "La réservation " + (string)xResa.Attribute("code") + " est déjà sortie");
                    }

                    return Reply.Ok(ReplyRoot, 10, "Réservation " + (string)xResa.Attribute("code") + " vérifiée");

                case "checkWeb":
                    XElement xWeb = Accueil.ResaWeb(data, Accueil.Field(xRequest, "Code"));
                    if (xWeb == null)
                    {
                        return Reply.Error(ReplyRoot, -1, "Réservation web " + Accueil.Field(xRequest, "Code") + " inconnue");
                    }

                    XElement xImportee = Accueil.Reservation(data, (string)xWeb.Attribute("importee"));
                    if (xImportee != null)
                    {
                        return Reply.Ok(ReplyRoot, 11, "Réservation web importée sous le numéro " + (string)xImportee.Attribute("code"),
                            Accueil.BookingItem(data, xImportee, 2, sMagTerminal));
                    }

                    return Reply.Ok(ReplyRoot, 10, "Réservation web " + (string)xWeb.Attribute("code") + " vérifiée");

                default:
                    return Reply.Error(ReplyRoot, -1, "Action " + (string)xRequest.Attribute("action") + " inconnue");
            }
        }

        #region Méthodes
        /// <summary>
        /// Recherche dans Ellevik : une réservation par son numéro, son code central ou son bon, sinon les clients
        /// (nom, prénom, email, téléphone) avec leurs réservations
        /// </summary>
        private static XElement Search(XElement xRequest, EllevikData data, string sMagTerminal)
        {
            string sInput = Input(xRequest);
            if (sInput.Length == 0)
            {
                return Reply.Warning(ReplyRoot, 1, "Saisir un nom, un email, un téléphone ou un numéro de réservation");
            }

            IEnumerable<XElement> reservations = Accueil.Section(data).Element("Reservations").Elements("Reservation");
            XElement xResa = reservations.FirstOrDefault(r => IsBookingCode(r, sInput));
            if (xResa != null)
            {
                return Reply.Ok(ReplyRoot, 11, "Réservation " + (string)xResa.Attribute("code") + " trouvée",
                    new XElement("Bookings", Accueil.BookingItem(data, xResa, 2, sMagTerminal)));
            }

            XElement[] clients = Accueil.Section(data).Element("Clients").Elements("Client").Where(c => IsPerson(c, xRequest)).ToArray();
            List<XElement> rows = new List<XElement>();
            foreach (XElement xClient in clients)
            {
                rows.AddRange(reservations.Where(r => (string)r.Attribute("client") == (string)xClient.Attribute("code"))
                    .Select(r => Accueil.BookingItem(data, r, 2, sMagTerminal)));
            }

            rows.AddRange(clients.Select(c => Accueil.BookingItem(data, c, 1, sMagTerminal)));

            return Reply.Ok(ReplyRoot, 10, rows.Count == 0 ? "Aucun résultat dans Ellevik pour " + sInput : rows.Count + " résultat(s) dans Ellevik",
                new XElement("Bookings", rows));
        }

        /// <summary>
        /// Recherche des réservations web
        /// </summary>
        private static XElement SearchWeb(XElement xRequest, EllevikData data, string sMagTerminal)
        {
            string sInput = Input(xRequest);
            XElement[] webs = Accueil.Section(data).Element("ResasWeb").Elements("ResaWeb")
                .Where(w => sInput.Length > 0 && (IsBookingCode(w, sInput) || IsPerson(w, xRequest))).ToArray();
            if (webs.Length == 0)
            {
                return Reply.Warning(ReplyRoot, 1, "Aucune réservation web pour " + sInput);
            }

            return Reply.Ok(ReplyRoot, 10, webs.Length + " réservation(s) web",
                new XElement("Bookings", webs.Select(w => Accueil.BookingItem(data, w, 3, sMagTerminal))));
        }

        private static string Input(XElement xRequest)
        {
            return Accueil.Field(xRequest, "email") + Accueil.Field(xRequest, "phone") + Accueil.Field(xRequest, "nameOrVoucher");
        }

        private static bool IsBookingCode(XElement x, string sInput)
        {
            return new[] { "code", "central", "bon" }.Any(a => string.Equals((string)x.Attribute(a), sInput, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// La personne (client ou réservation web) correspond-elle à l'email, au téléphone ou au nom cherché ?
        /// </summary>
        private static bool IsPerson(XElement x, XElement xRequest)
        {
            string sEmail = Accueil.Field(xRequest, "email");
            string sPhone = Accueil.Field(xRequest, "phone");
            string sName = Accueil.Field(xRequest, "nameOrVoucher");

            if (sEmail.Length > 0)
            {
                return string.Equals((string)x.Attribute("email"), sEmail, StringComparison.OrdinalIgnoreCase);
            }

            if (sPhone.Length > 0)
            {
                return Digits((string)x.Attribute("tel")) == Digits(sPhone);
            }

            string sFullName = (string)x.Attribute("nom") + " " + (string)x.Attribute("prenom");
            string sFullName2 = (string)x.Attribute("prenom") + " " + (string)x.Attribute("nom");
            return sName.Length > 0 && (sFullName.IndexOf(sName, StringComparison.OrdinalIgnoreCase) >= 0
                || sFullName2.IndexOf(sName, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Les chiffres d'un numéro de téléphone, +33 / 0033 ramenés à 0
        /// </summary>
        private static string Digits(string sPhone)
        {
            string sDigits = new string((sPhone ?? string.Empty).Where(char.IsDigit).ToArray());
            if (sDigits.StartsWith("0033", StringComparison.Ordinal))
            {
                sDigits = "0" + sDigits.Substring(4);
            }
            else if (sDigits.StartsWith("33", StringComparison.Ordinal) && sDigits.Length == 11)
            {
                sDigits = "0" + sDigits.Substring(2);
            }

            return sDigits;
        }
        #endregion
    }
}
