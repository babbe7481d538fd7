// Stand-in for the Ellevik back-end server (not available here): import of a web booking into Ellevik, request root
// "ImportWebBooking" (the customer fields of GesClt + bookingCode, bookingCentralCode, idMagRef, CodeMagResa), reply
// root "GesClt" (the app reads it as CustomerMsgResponse): the customer is saved, a new Ellevik booking is made from the
// web booking's lines and its number answered in "bookingCode". Errors: -1 unknown web booking or no name, -2 unknown
// customer; Warning 1: web booking already imported.
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class ImportWebBookingHandler : IHandler
    {
        private const string ReplyRoot = "GesClt";

        public string Root
        {
            get { return "ImportWebBooking"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            XElement xWeb = Accueil.ResaWeb(data, Accueil.Field(xRequest, "bookingCode"));
            if (xWeb == null)
            {
                return Reply.Error(ReplyRoot, -1, "Réservation web " + Accueil.Field(xRequest, "bookingCode") + " inconnue");
            }

            if (Accueil.Reservation(data, (string)xWeb.Attribute("importee")) != null)
            {
                return Reply.Warning(ReplyRoot, 1, "La réservation web " + (string)xWeb.Attribute("code") + " est déjà importée sous le numéro " + (string)xWeb.Attribute("importee"));
            }

            XElement xClient = null;
            if (Accueil.Field(xRequest, "code").Length > 0)
            {
                xClient = Accueil.Client(data, Accueil.Field(xRequest, "code"));
                if (xClient == null)
                {
                    return Reply.Error(ReplyRoot, -2, "Client " + Accueil.Field(xRequest, "code") + " inconnu");
                }
            }

            string sCodeMag = Accueil.Field(xRequest, "CodeMagResa");
            if (sCodeMag.Length == 0)
            {
                sCodeMag = Accueil.MagasinTerminal(data, sDevice) ?? (string)xWeb.Attribute("magasin");
            }

            XElement xResas = Accueil.Section(data).Element("Reservations");
            string sCodeResa = (xResas.Elements("Reservation").Select(r => Accueil.Int(r, "code")).DefaultIfEmpty(1000).Max() + 1).ToString();
            XElement xReply = GesCltHandler.Save(xRequest, data, xClient, ReplyRoot, new XElement("bookingCode", sCodeResa));
            if (xReply.Element("error") != null)
            {
                return xReply;
            }

            xResas.Add(new XElement("Reservation",
                new XAttribute("code", sCodeResa),
                new XAttribute("central", Accueil.Field(xRequest, "bookingCentralCode")),
                new XAttribute("client", (string)xReply.Element("code")),
                new XAttribute("magasin", sCodeMag),
                new XAttribute("etat", "E"),
                new XAttribute("jour", (string)xWeb.Attribute("jour")),
                new XAttribute("jours", (string)xWeb.Attribute("jours")),
                new XAttribute("creneau", (string)xWeb.Attribute("creneau") ?? "1"),
                xWeb.Elements("Ligne").Select(l => new XElement(l))));
            xWeb.SetAttributeValue("importee", sCodeResa);

            xReply.Element("message").Value = "Réservation web " + (string)xWeb.Attribute("code") + " importée sous le numéro " + sCodeResa;
            return xReply;
        }
    }
}
