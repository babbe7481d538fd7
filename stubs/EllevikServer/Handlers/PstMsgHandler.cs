// Stand-in for the Ellevik back-end server (not available here): association of the device to a poste of its shop,
// request and reply root "PstMsg" (the app's PostePostMessage / PosteGetMessage). retour 10 = list of free postes,
// 11 = associated; Warning 1 = no free poste; errors are negative (the app's BaseManager reads numero as a number).
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class PstMsgHandler : IHandler
    {
        public string Root
        {
            get { return "PstMsg"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            XElement xTerminal = data.Terminal(sDevice);
            XElement xMagasin = xTerminal == null ? null : data.Magasin((string)xTerminal.Attribute("magasin"));
            if (xMagasin == null)
            {
                return Reply.Error(Root, -1, "Le terminal " + sDevice + " n'est associé à aucun magasin");
            }

            XElement xPoste;
            switch ((string)xRequest.Attribute("action"))
            {
                case "TryAsso":
                    xPoste = xMagasin.Elements("Poste").FirstOrDefault(p => (string)p.Attribute("code") == (string)xTerminal.Attribute("poste"));
                    if (xPoste != null)
                    {
                        return Associated(xPoste, "Le pocket est déjà associé avec le poste code : ");
                    }

                    XElement[] free = xMagasin.Elements("Poste").Where(p => !IsHeldByOther(data, xTerminal, xMagasin, p)).ToArray();
                    if (free.Length == 0)
                    {
                        return Reply.Warning(Root, 1, "Aucun poste de travail libre dans le magasin " + (string)xMagasin.Attribute("libelle"));
                    }

                    if (free.Length == 1)
                    {
                        xTerminal.SetAttributeValue("poste", (string)free[0].Attribute("code"));
                        return Associated(free[0], "Le pocket est associé avec le poste code : ");
                    }

                    return Reply.Ok(Root, 10, null, new XElement("Lst", free.Select(p => new XElement("Pst",
                        new XElement("Code", (string)p.Attribute("code")),
                        new XElement("Libelle", (string)p.Attribute("libelle"))))));

                case "Asso":
                    string sCode = (string)xRequest.Element("Code");
                    xPoste = xMagasin.Elements("Poste").FirstOrDefault(p => (string)p.Attribute("code") == sCode);
                    if (xPoste == null)
                    {
                        return Reply.Error(Root, -2, "Le poste " + sCode + " n'existe pas dans le magasin " + (string)xMagasin.Attribute("libelle"));
                    }

                    if (IsHeldByOther(data, xTerminal, xMagasin, xPoste))
                    {
                        return Reply.Error(Root, -3, "Le poste " + sCode + " est déjà associé à un autre terminal");
                    }

                    xTerminal.SetAttributeValue("poste", sCode);
                    return Associated(xPoste, "Le pocket est associé avec le poste code : ");

                default:
                    return Reply.Error(Root, -1, "Action " + (string)xRequest.Attribute("action") + " inconnue");
            }
        }

        #region Méthodes
        private XElement Associated(XElement xPoste, string sMessage)
        {
            string sCode = (string)xPoste.Attribute("code");
            return Reply.Ok(Root, 11, sMessage + sCode, new XElement("Code", sCode), new XElement("Libelle", (string)xPoste.Attribute("libelle")));
        }

        /// <summary>
        /// Le poste est-il associé à un autre terminal du magasin ?
        /// </summary>
        private static bool IsHeldByOther(EllevikData data, XElement xTerminal, XElement xMagasin, XElement xPoste)
        {
            return data.Section("Connexion").Element("Terminaux").Elements("Terminal").Any(t => t != xTerminal
                && (string)t.Attribute("magasin") == (string)xMagasin.Attribute("code")
                && (string)t.Attribute("poste") == (string)xPoste.Attribute("code"));
        }
        #endregion
    }
}
