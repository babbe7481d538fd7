// Stand-in for the Ellevik back-end server (not available here): the foot scans of a customer, request and reply root
// "PassFeet" (the app's PassFeetPostMessage / PassFeetGetMessage), action Get with the customer <Code>, from the
// PassFeet data section. retour 10: one Datas per person scanned (name, first name, scan, badge text and colours);
// Warning 1: the customer has no scan; error -1: unknown customer.
using System;
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class PassFeetHandler : IHandler
    {
        public string Root
        {
            get { return "PassFeet"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            if ((string)xRequest.Attribute("action") != "Get")
            {
                return Reply.Error(Root, -2, "Action " + (string)xRequest.Attribute("action") + " inconnue");
            }

            XElement xSection = data.Section("PassFeet");
            string sCode = ((string)xRequest.Element("Code") ?? string.Empty).Trim();
            XElement xClient = xSection.Elements("Client").FirstOrDefault(c => string.Equals((string)c.Attribute("code"), sCode, StringComparison.OrdinalIgnoreCase));
            if (xClient == null)
            {
                return Reply.Error(Root, -1, "Le client " + sCode + " n'existe pas");
            }

            if (!xClient.Elements("Scan").Any())
            {
                return Reply.Warning(Root, 1, "Aucun scan de pied pour le client " + sCode);
            }

            return Reply.Ok(Root, 10, null, new XElement("Lst", xClient.Elements("Scan").Select(s =>
            {
                XElement xCouleur = xSection.Elements("Couleur").FirstOrDefault(c => (string)c.Attribute("nom") == (string)s.Attribute("couleur"));
                return new XElement("Datas",
                    new XElement("Nom", (string)s.Attribute("nom")),
                    new XElement("Prenom", (string)s.Attribute("prenom")),
                    new XElement("Scanfeet", (string)s.Attribute("pied")),
                    new XElement("RGB", (string)xCouleur?.Attribute("rgb")),
                    new XElement("RGBtxt", (string)xCouleur?.Attribute("rgbTxt") ?? "#000000"),
                    new XElement("Couleur", (string)s.Attribute("couleur")));
            })));
        }
    }
}
