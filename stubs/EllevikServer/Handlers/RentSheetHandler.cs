// Stand-in for the Ellevik back-end server (not available here): the rent-sheet messages, request and reply root
// "RentSheet" (the app's RentSheetPostMessage / RentSheetGetMessage). "IsOpened": retour 1 with a message if the rent
// sheet Code (a FicheLocation of the data, whatever its section) is open on a poste, retour 0 if not; error -1 if the
// sheet does not exist.
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class RentSheetHandler : IHandler
    {
        public string Root
        {
            get { return "RentSheet"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            switch ((string)xRequest.Attribute("action"))
            {
                case "IsOpened":
                    string sCode = (string)xRequest.Element("Code");
                    XElement xFiche = Locations.Fiche(data, sCode);
                    if (xFiche == null)
                    {
                        return Reply.Error(Root, -1, "La fiche de location " + sCode + " n'existe pas");
                    }

                    string sOuverte = Locations.MessageOuverte(data, xFiche);
                    return sOuverte == null ? Reply.Ok(Root, 0, null) : Reply.Ok(Root, 1, sOuverte);

                default:
                    return Reply.Error(Root, -1, "Action " + (string)xRequest.Attribute("action") + " inconnue");
            }
        }
    }
}
