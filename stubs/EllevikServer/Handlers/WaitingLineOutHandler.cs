// Stand-in for the Ellevik back-end server (not available here): check-out of a customer from the shop's waiting
// line, request root "WaitingLineOut" with <itemCode> = the booking number, reply root "WaitingLine" (the app's
// WaitingLineEntity): the customer leaves the queue kept in the FileAttente section (see WaitingLineInHandler).
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class WaitingLineOutHandler : IHandler
    {
        public string Root
        {
            get { return "WaitingLineOut"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            XElement xFile = data.Section("FileAttente");
            XElement xReservation = WaitingLineInHandler.Reservation(data, (string)xRequest.Element("itemCode"), out XElement xErreur);
            if (xReservation == null)
            {
                return xErreur;
            }

            XElement xClient = WaitingLineInHandler.EnFile(xFile, xReservation);
            if (xClient == null)
            {
                return Reply.Error(WaitingLineInHandler.ReplyRoot, -3, "La réservation " + (string)xReservation.Attribute("code") + " n'est pas en file d'attente");
            }

            XElement xReply = WaitingLineInHandler.Client(data, xReservation, xClient, null);
            xClient.Remove();
            return xReply;
        }
    }
}
