// Stand-in for the Ellevik back-end server (not available here): the salesman working on the device, request and
// reply root "SalerMsg" (the app's SalerPostMessage / SalerGetMessage). retour 1 = a salesman is associated, 2 = none
// (the app asks for code and password); ResetAssoSaler ends the device's association and takes the poste's own
// salesman, if it has one.
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class SalerMsgHandler : IHandler
    {
        public string Root
        {
            get { return "SalerMsg"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            XElement xTerminal = data.Terminal(sDevice);
            XElement xMagasin = xTerminal == null ? null : data.Magasin((string)xTerminal.Attribute("magasin"));
            if (xMagasin == null)
            {
                return Reply.Error(Root, -1, "Le terminal " + sDevice + " n'est associé à aucun magasin");
            }

            XElement xVendeur;
            switch ((string)xRequest.Attribute("action"))
            {
                case "GetSalerAssociated":
                    xVendeur = Vendeur(data, (string)xTerminal.Attribute("vendeur"));
                    if (xVendeur == null)
                    {
                        return Reply.Ok(Root, 2, "Aucun vendeur associé");
                    }

                    return Reply.Ok(Root, 1, "Vendeur " + Name(xVendeur) + " associé", Saler(xVendeur));

                case "GetLstSalers":
                    XElement[] vendeurs = data.Section("Connexion").Element("Vendeurs").Elements("Vendeur").ToArray();
                    return Reply.Ok(Root, vendeurs.Length, vendeurs.Length + " vendeur(s)", new XElement("Lst", vendeurs.Select(Saler)));

                case "AssoSaler":
                    string sCode = (string)xRequest.Element("Code");
                    xVendeur = Vendeur(data, sCode);
                    if (xVendeur == null)
                    {
                        return Reply.Error(Root, -2, "Le vendeur " + sCode + " n'existe pas");
                    }

                    if ((string)xVendeur.Attribute("motdepasse") != ((string)xRequest.Element("Pwd") ?? string.Empty))
                    {
                        return Reply.Error(Root, -3, "Mot de passe incorrect pour le vendeur " + sCode);
                    }

                    xTerminal.SetAttributeValue("vendeur", sCode);
                    return Reply.Ok(Root, 1, "Vendeur " + Name(xVendeur) + " associé", Saler(xVendeur));

                case "ResetAssoSaler":
                    XElement xPoste = xMagasin.Elements("Poste").FirstOrDefault(p => (string)p.Attribute("code") == (string)xTerminal.Attribute("poste"));
                    xVendeur = xPoste == null ? null : Vendeur(data, (string)xPoste.Attribute("vendeur"));
                    xTerminal.SetAttributeValue("vendeur", (string)xVendeur?.Attribute("code"));
                    if (xVendeur == null)
                    {
                        return Reply.Ok(Root, 2, "Veuillez vous identifier");
                    }

                    return Reply.Ok(Root, 1, "Vendeur " + Name(xVendeur) + " associé au poste " + (string)xPoste.Attribute("libelle"), Saler(xVendeur));

                default:
                    return Reply.Error(Root, -1, "Action " + (string)xRequest.Attribute("action") + " inconnue");
            }
        }

        #region Méthodes
        private static XElement Vendeur(EllevikData data, string sCode)
        {
            return data.Section("Connexion").Element("Vendeurs").Elements("Vendeur").FirstOrDefault(v => sCode != null && (string)v.Attribute("code") == sCode);
        }

        private static string Name(XElement xVendeur)
        {
            return (string)xVendeur.Attribute("prenom") + " " + (string)xVendeur.Attribute("nom");
        }

        private static XElement Saler(XElement xVendeur)
        {
            return new XElement("Saler",
                new XElement("Name", (string)xVendeur.Attribute("prenom")),
                new XElement("Surname", (string)xVendeur.Attribute("nom")),
                new XElement("Code", (string)xVendeur.Attribute("code")),
                new XElement("IsPwdNeeded", !string.IsNullOrEmpty((string)xVendeur.Attribute("motdepasse"))));
        }
        #endregion
    }
}
