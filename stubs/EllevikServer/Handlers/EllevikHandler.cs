// Stand-in for the Ellevik back-end server (not available here): the connection messages, request root "Ellevik",
// reply root "ConnectionMessage" (the app's ConnectionGetMessage): server information, shop list, association of the
// device (known by its address) to a shop, the connection itself.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class EllevikHandler : IHandler
    {
        private const string ReplyRoot = "ConnectionMessage";

        public string Root
        {
            get { return "Ellevik"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            XElement xTerminal = data.Terminal(sDevice);
            bool bUpdtAssoData = (string)xRequest.Element("updtAssoData") == "1";

            switch ((string)xRequest.Attribute("action"))
            {
                case "InfoEllevik":
                    return Reply.Ok(ReplyRoot, 1, null, new XElement("ConnectionInfos",
                        new XElement("odbc", (string)data.Serveur.Attribute("nom")),
                        new XElement("version", (string)data.Serveur.Attribute("version")),
                        LstMag(data)));

                case "LstMag":
                    return Reply.Ok(ReplyRoot, 1, null, new XElement("ConnectionInfos", LstMag(data)));

                case "MagChangeable":
                    return Reply.Ok(ReplyRoot, 1, null, new XElement("ConnectionInfos",
                        new XElement("IsMagChangeable", Magasins(data).Count() > 1)));

                case "IsSameServer":
                    return Reply.Ok(ReplyRoot, 1, null,
                        new XElement("IsSameServer", xTerminal != null),
                        new XElement("ServerId", (string)data.Serveur.Attribute("id")));

                case "AssociateMag":
                    return AssociateMag(xRequest, sDevice, data, xTerminal, bUpdtAssoData);

                case "Connexion":
                    XElement xMagasin = xTerminal == null ? null : data.Magasin((string)xTerminal.Attribute("magasin"));
                    if (xMagasin == null)
                    {
                        return Reply.Error(ReplyRoot, 2, "Le terminal " + sDevice + " n'est associé à aucun magasin");
                    }

                    return Reply.Ok(ReplyRoot, 1, "Connecté au magasin " + (string)xMagasin.Attribute("libelle"),
                        bUpdtAssoData ? AssociationData(xTerminal, xMagasin) : null);

                default:
                    return Reply.Error(ReplyRoot, -1, "Action " + (string)xRequest.Attribute("action") + " inconnue");
            }
        }

        #region Méthodes
        /// <summary>
        /// Associe le terminal au magasin demandé (CM) ; un changement de magasin libère son poste
        /// </summary>
        private static XElement AssociateMag(XElement xRequest, string sDevice, EllevikData data, XElement xTerminal, bool bUpdtAssoData)
        {
            string sCodeMag = (string)xRequest.Element("CM");
            XElement xMagasin = data.Magasin(sCodeMag);
            if (xMagasin == null)
            {
                return Reply.Error(ReplyRoot, 1, "Le magasin " + sCodeMag + " n'existe pas");
            }

            if (xTerminal == null)
            {
                xTerminal = data.AddTerminal(sDevice);
            }

            bool bChanged = (string)xTerminal.Attribute("magasin") != sCodeMag;
            if (bChanged)
            {
                xTerminal.SetAttributeValue("magasin", sCodeMag);
                xTerminal.SetAttributeValue("poste", null);
            }

            string sLibelle = (string)xMagasin.Attribute("libelle");
            if ((string)xMagasin.Attribute("terminaux") == "0")
            {
                return Reply.Ok(ReplyRoot, 0, "Le magasin " + sLibelle + " n'autorise pas les terminaux",
                    new XElement("PstNotAllowed", "1"),
                    bUpdtAssoData || bChanged ? AssociationData(xTerminal, xMagasin) : null);
            }

            return Reply.Ok(ReplyRoot, 1, "Terminal " + (string)xTerminal.Attribute("code") + " associé au magasin " + sLibelle,
                bUpdtAssoData || bChanged ? AssociationData(xTerminal, xMagasin) : null);
        }

        private static IEnumerable<XElement> Magasins(EllevikData data)
        {
            return data.Section("Connexion").Element("Magasins").Elements("Magasin");
        }

        private static XElement LstMag(EllevikData data)
        {
            return new XElement("LstMag", Magasins(data).Select(m => new XElement("Mag",
                new XElement("Code", (string)m.Attribute("code")),
                new XElement("Libelle", (string)m.Attribute("libelle")))));
        }

        /// <summary>
        /// Données d'association du terminal : centrale du magasin, code du terminal, poste associé
        /// </summary>
        private static XElement AssociationData(XElement xTerminal, XElement xMagasin)
        {
            string sCodePoste = (string)xTerminal.Attribute("poste");
            XElement xPoste = xMagasin.Elements("Poste").FirstOrDefault(p => (string)p.Attribute("code") == sCodePoste);

            return new XElement("AssociationData",
                new XElement("Centrale", (string)xMagasin.Attribute("centrale")),
                new XElement("CodeDevice", (string)xTerminal.Attribute("code")),
                xPoste == null ? null : new XElement("CodePoste", sCodePoste),
                xPoste == null ? null : new XElement("LibellePoste", (string)xPoste.Attribute("libelle")));
        }
        #endregion
    }
}
