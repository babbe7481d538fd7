// Stand-in for the Ellevik back-end server (not available here): saving a customer, request and reply root "GesClt"
// (the app's CustomerMessageFactory.SaveCustomerData / CustomerMsgResponse). Action "creer" makes a new customer and
// answers its code, "modif" changes the customer given by "code"; errors: -1 no name, -2 unknown customer.
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class GesCltHandler : IHandler
    {
        public string Root
        {
            get { return "GesClt"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            XElement xClient;
            switch ((string)xRequest.Attribute("action"))
            {
                case "creer":
                    xClient = null;
                    break;

                case "modif":
                    xClient = Accueil.Client(data, Accueil.Field(xRequest, "code"));
                    if (xClient == null)
                    {
                        return Reply.Error(Root, -2, "Client " + Accueil.Field(xRequest, "code") + " inconnu");
                    }
                    break;

                default:
                    return Reply.Error(Root, -1, "Action " + (string)xRequest.Attribute("action") + " inconnue");
            }

            return Save(xRequest, data, xClient, Root);
        }

        #region Méthodes
        /// <summary>
        /// Enregistre le client de la requête (nouveau si xClient est null) ; réponse avec son code
        /// </summary>
        public static XElement Save(XElement xRequest, EllevikData data, XElement xClient, string sReplyRoot, params object[] content)
        {
            if (Accueil.Field(xRequest, "nom").Length == 0)
            {
                return Reply.Error(sReplyRoot, -1, "Le nom du client est obligatoire");
            }

            if (xClient == null)
            {
                xClient = new XElement("Client", new XAttribute("code", Accueil.NextCode(data, "Clients", "CL", "0000")));
                Accueil.Section(data).Element("Clients").Add(xClient);
            }

            xClient.SetAttributeValue("nom", Accueil.Field(xRequest, "nom").ToUpperInvariant());
            xClient.SetAttributeValue("prenom", Accueil.Field(xRequest, "prenom"));
            xClient.SetAttributeValue("adresse", Accueil.Field(xRequest, "adresse"));
            xClient.SetAttributeValue("cp", Accueil.Field(xRequest, "cp"));
            xClient.SetAttributeValue("ville", Accueil.Field(xRequest, "ville"));
            xClient.SetAttributeValue("pays", Accueil.Field(xRequest, "pays"));
            xClient.SetAttributeValue("tel", Accueil.Field(xRequest, "telMob"));
            xClient.SetAttributeValue("email", Accueil.Field(xRequest, "email"));

            string sCode = (string)xClient.Attribute("code");
            return Reply.Ok(sReplyRoot, 1, "Client " + sCode + " enregistré", new XElement("code", sCode), content);
        }
        #endregion
    }
}
