// Stand-in for the Ellevik back-end server (not available here): the inventories in progress in the shop of the device,
// request root "Inv" (action GetInv), reply root "ReturnEntityCollection" (the app's InventoryEntityCollectionGetMessage):
// one InventoryEntity an inventory of the Listes section whose shop is the device's, with its code, type (VPS, VRC,
// VZO: sale; LPO, LIN: rent), shop, server id and activation date (dd/MM/yyyy). Error 2: the device is not associated
// with a shop.
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class InvHandler : IHandler
    {
        private const string ReplyRoot = "ReturnEntityCollection";

        public string Root
        {
            get { return "Inv"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            if ((string)xRequest.Attribute("action") != "GetInv")
            {
                return Reply.Error(ReplyRoot, -1, "Action " + (string)xRequest.Attribute("action") + " inconnue");
            }

            XElement xTerminal = data.Terminal(sDevice);
            XElement xMagasin = xTerminal == null ? null : data.Magasin((string)xTerminal.Attribute("magasin"));
            if (xMagasin == null)
            {
                return Reply.Error(ReplyRoot, 2, "Le terminal " + sDevice + " n'est associé à aucun magasin");
            }

            string sCodeMag = (string)xMagasin.Attribute("code");
            return Reply.Ok(ReplyRoot, 1, null, new XElement("InventoryEntityCollection",
                data.Section("Listes").Element("Inventaires").Elements("Inventaire")
                    .Where(i => (string)i.Attribute("magasin") == sCodeMag)
                    .Select(i => new XElement("InventoryEntity",
                        new XElement("Code", (string)i.Attribute("code")),
                        new XElement("StrType", (string)i.Attribute("type")),
                        new XElement("ShopName", (string)xMagasin.Attribute("libelle")),
                        new XElement("CodeMag", sCodeMag),
                        new XElement("ServerId", (string)data.Serveur.Attribute("id")),
                        new XElement("ActivationDateRaw", (string)i.Attribute("date"))))));
        }
    }
}
