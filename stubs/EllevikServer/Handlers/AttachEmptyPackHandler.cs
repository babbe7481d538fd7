// Stand-in for the Ellevik back-end server (not available here): the list of the empty packs to fill ("Saisie Pack
// Vide"), request and reply root "AttachEmptyPack" (the app's AttachEmptyPackPostMessage / AttachEmptyPackGetMessage).
// "Init": retour 10 when the device belongs to a shop; "GetFLs": retour 10 with the postes of the device's shop and the
// rent sheets that still have empty pack elements (customer, number of packs, out date and length, the poste the
// sheet was made on, post-it). Error -1: the device belongs to no shop.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class AttachEmptyPackHandler : IHandler
    {
        #region Attributs
        private static readonly CultureInfo ciFr = new CultureInfo("fr-FR");
        #endregion

        public string Root
        {
            get { return "AttachEmptyPack"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            XElement xTerminal = data.Terminal(sDevice);
            XElement xMagasin = xTerminal == null ? null : data.Magasin((string)xTerminal.Attribute("magasin"));
            if (xMagasin == null)
            {
                return Reply.Error(Root, -1, "Le terminal " + sDevice + " n'est associé à aucun magasin");
            }

            switch ((string)xRequest.Attribute("action"))
            {
                case "Init":
                    return Reply.Ok(Root, 10, null);

                case "GetFLs":
                    return Reply.Ok(Root, 10, null,
                        new XElement("LstPoste", xMagasin.Elements("Poste").Select(p => new XElement("P", (string)p.Attribute("code")))),
                        new XElement("LstFLs", data.Root.Descendants("FicheLocation").Where(f => Packs.ElementsVides(f).Any()).Select(f => FL(data, f))));

                default:
                    return Reply.Error(Root, -2, "Action " + (string)xRequest.Attribute("action") + " inconnue");
            }
        }

        #region Méthodes
        /// <summary>
        /// Une fiche de location avec des packs vides, telle que la liste Ellevik
        /// </summary>
        private static XElement FL(EllevikData data, XElement xFiche)
        {
            XElement xClient = Locations.Client(data, xFiche);
            DateTime dSortie = DateTime.Today.AddDays((int?)xFiche.Attribute("jour") ?? 0);
            string sJours = (string)xFiche.Attribute("jours");
            string sPostIt = (string)xFiche.Attribute("postit");

            return new XElement("FL",
                new XElement("Code", (string)xFiche.Attribute("code")),
                new XElement("NbrPack", Packs.Lignes(xFiche).Select(l => (string)l.Attribute("pack")).Distinct().Count()),
                new XElement("CName", (string)xClient?.Attribute("nom")),
                new XElement("CSurname", (string)xClient?.Attribute("prenom")),
                new XElement("DateDuration", dSortie.ToString("dd/MM", ciFr) + " (" + sJours + ")"),
                new XElement("Date", dSortie.ToString("dd/MM/yyyy", ciFr)),
                new XElement("Duration", sJours),
                new XElement("CodePoste", (string)xFiche.Attribute("posteSaisie")),
                string.IsNullOrEmpty(sPostIt) ? null : new XElement("PostIt", sPostIt));
        }
        #endregion
    }
}
