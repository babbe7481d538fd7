// Stand-in for the Ellevik back-end server (not available here): check-in of a customer in the shop's waiting line,
// request root "WaitingLineIn" with <itemCode> = the booking number (a booking of the Accueil section), reply root
// "WaitingLine" (the app's WaitingLineEntity). The queue is kept in the FileAttente section: each customer gets the next
// ticket number and the estimated wait (customers ahead x minutes a customer). Error -2: the customer is already in the line (the reply
// still carries his ticket, the app adds the row as a warning).
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class WaitingLineInHandler : IHandler
    {
        public const string ReplyRoot = "WaitingLine";

        public string Root
        {
            get { return "WaitingLineIn"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            XElement xFile = data.Section("FileAttente");
            XElement xReservation = Reservation(data, (string)xRequest.Element("itemCode"), out XElement xErreur);
            if (xReservation == null)
            {
                return xErreur;
            }

            XElement xClient = EnFile(xFile, xReservation);
            if (xClient != null)
            {
                return Client(data, xReservation, xClient, new XElement("error",
                    new XElement("numero", -2),
                    new XElement("message", "La réservation " + (string)xReservation.Attribute("code") + " est déjà en file (N°" + (string)xClient.Attribute("ticket") + ")")));
            }

            int iTicket = (int)xFile.Attribute("dernierTicket") + 1;
            xFile.SetAttributeValue("dernierTicket", iTicket);
            xClient = new XElement("EnFile", new XAttribute("resa", (string)xReservation.Attribute("code")), new XAttribute("ticket", iTicket));
            xFile.Add(xClient);

            return Client(data, xReservation, xClient, null);
        }

        #region Méthodes partagées avec la sortie
        /// <summary>
        /// La réservation du code reçu ; si elle n'existe pas, null et la réponse d'erreur
        /// </summary>
        public static XElement Reservation(EllevikData data, string sCode, out XElement xErreur)
        {
            XElement xReservation = null;
            xErreur = null;

            if (string.IsNullOrWhiteSpace(sCode))
            {
                xErreur = Reply.Error(ReplyRoot, -4, "Aucune réservation n'a été scannée");
            }
            else
            {
                xReservation = Accueil.Reservation(data, sCode.Trim());
                if (xReservation == null)
                {
                    xErreur = Reply.Error(ReplyRoot, -1, "La réservation " + sCode.Trim() + " n'existe pas");
                }
            }

            return xReservation;
        }

        /// <summary>
        /// La place en file de la réservation, null si elle n'y est pas
        /// </summary>
        public static XElement EnFile(XElement xFile, XElement xReservation)
        {
            return xFile.Elements("EnFile").FirstOrDefault(c => (string)c.Attribute("resa") == (string)xReservation.Attribute("code"));
        }

        /// <summary>
        /// La réponse : le client, son ticket et son attente estimée
        /// </summary>
        public static XElement Client(EllevikData data, XElement xReservation, XElement xClient, XElement xErreur)
        {
            XElement xFile = data.Section("FileAttente");
            XElement xPersonne = Accueil.Client(data, (string)xReservation.Attribute("client"));
            int iDevant = xFile.Elements("EnFile").TakeWhile(c => c != xClient).Count();
            int iMinutes = iDevant * (int)xFile.Attribute("dureeClient");

            return new XElement(ReplyRoot,
                new XElement("bookingCode", (string)xReservation.Attribute("code")),
                new XElement("userShortNumber", (string)xClient.Attribute("ticket")),
                new XElement("customerSurname", (string)xPersonne?.Attribute("nom")),
                new XElement("customerName", (string)xPersonne?.Attribute("prenom")),
                new XElement("waitingDuration", iMinutes == 0 ? "moins d'une minute" : iMinutes + " min"),
                xErreur);
        }
        #endregion
    }
}
