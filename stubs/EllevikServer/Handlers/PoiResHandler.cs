// Stand-in for the Ellevik back-end server (not available here): the check-out of a booking ("Pointage de
// réservation"), request and reply root "PoiRes" (the app's BookingDetailsMessageFactory / BookingDetails). Every request
// carries codeResa and codeFicheSkiman. "" action: the booking's lines (lstId/id: data "n:CATEG>NAME Firstname (size)
// @location", DateDuration) and its open skiman sheet, if any. "ajout": links the item "ean" to the line "id" (its
// "n:" number), opening the sheet on the first link; retour 1 with codeFicheSkiman, codeArticle, indiceFicheSkiman,
// reglageSaisie and the line's setting Params, else retour 0 and the reason in msg. "suppr": takes the item off the
// sheet (retour 1, -1 if it is not on it). "valide": the sheet is validated, its items are out and the booking too.
// What the data does not hold gets a bare &lt;erreur&gt; reply where the app only looks at the reply being readable.
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class PoiResHandler : IHandler
    {
        public string Root
        {
            get { return "PoiRes"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            string sCodeResa = Accueil.Field(xRequest, "codeResa");
            string sCodeFiche = Accueil.Field(xRequest, "codeFicheSkiman");
            XElement xResa = Accueil.Reservation(data, sCodeResa);
            XElement xFiche;

            switch ((string)xRequest.Attribute("action") ?? string.Empty)
            {
                case "":
                    if (xResa == null)
                    {
                        return Accueil.Erreur(-1, "Réservation " + sCodeResa + " inconnue");
                    }

                    return new XElement(Root,
                        new XElement("retour", 1),
                        new XElement("codeFicheSkiman", (string)Accueil.FicheOuverte(data, sCodeResa)?.Attribute("code") ?? string.Empty),
                        new XElement("lstId", xResa.Elements("Ligne").Select(l => Id(l, Accueil.Int(xResa, "jours")))));

                case "ajout":
                    return Link(xRequest, data, xResa, sCodeFiche);

                case "suppr":
                    xFiche = Accueil.Fiche(data, sCodeFiche);
                    XElement xLigne = xFiche?.Elements("Ligne").FirstOrDefault(l => (string)l.Attribute("article") == Accueil.Field(xRequest, "ean"));
                    if (xLigne == null || (string)xFiche.Attribute("etat") != "ouverte")
                    {
                        return new XElement(Root, new XElement("retour", -1),
                            new XElement("msg", "L'article " + Accueil.Field(xRequest, "ean") + " n'est pas sur la fiche skiman " + sCodeFiche));
                    }

                    xLigne.Remove();
                    return new XElement(Root, new XElement("retour", 1), new XElement("codeFicheSkiman", sCodeFiche));

                case "valide":
                    xFiche = Accueil.Fiche(data, sCodeFiche);
                    if (xFiche == null || (string)xFiche.Attribute("etat") != "ouverte")
                    {
                        return Accueil.Erreur(-1, sCodeFiche.Length == 0 ? "Aucun article pointé sur la réservation " + sCodeResa : "Fiche skiman " + sCodeFiche + " inconnue ou déjà validée");
                    }

                    Accueil.ValidFiche(data, xFiche);
                    return new XElement(Root, new XElement("retour", 1), new XElement("codeFicheSkiman", sCodeFiche));

                default:
                    return Accueil.Erreur(-1, "Action " + (string)xRequest.Attribute("action") + " inconnue");
            }
        }

        #region Méthodes
        /// <summary>
        /// Une ligne de la réservation telle qu'Ellevik la donne (id)
        /// </summary>
        private static XElement Id(XElement xLigne, int iJours)
        {
            string sLocalisation = (string)xLigne.Attribute("localisation");
            return new XElement("id",
                new XElement("data", (string)xLigne.Attribute("n") + ":" + (string)xLigne.Attribute("categ") + ">"
                    + (string)xLigne.Attribute("nom") + " " + (string)xLigne.Attribute("prenom")
                    + " (" + (string)xLigne.Attribute("taille") + ")"
                    + (string.IsNullOrEmpty(sLocalisation) ? string.Empty : " @" + sLocalisation)),
                new XElement("DateDuration", iJours + " j"),
                xLigne.Attribute("option") == null ? null : new XElement("OptLib", (string)xLigne.Attribute("option")));
        }

        /// <summary>
        /// Pointe un article sur une ligne de la réservation
        /// </summary>
        private XElement Link(XElement xRequest, EllevikData data, XElement xResa, string sCodeFiche)
        {
            string sEan = Accueil.Field(xRequest, "ean");
            string sId = Accueil.Field(xRequest, "id");
            string sN = sId.IndexOf(':') > 0 ? sId.Substring(0, sId.IndexOf(':')) : sId;

            if (xResa == null)
            {
                return Refus("Réservation " + Accueil.Field(xRequest, "codeResa") + " inconnue");
            }

            XElement xLigneResa = xResa.Elements("Ligne").FirstOrDefault(l => (string)l.Attribute("n") == sN);
            if (xLigneResa == null)
            {
                return Refus("La ligne " + sId + " n'est pas sur la réservation " + (string)xResa.Attribute("code"));
            }

            XElement xArticle = Accueil.Article(data, sEan);
            if (xArticle == null)
            {
                return Refus("Article " + sEan + " inconnu");
            }

            if ((string)xArticle.Attribute("etat") == "rebut")
            {
                return Refus("L'article " + sEan + " est au rebut");
            }

            if ((string)xArticle.Attribute("categ") != (string)xLigneResa.Attribute("categ"))
            {
                return Refus("L'article " + sEan + " (" + (string)xArticle.Attribute("categ") + ") ne correspond pas à la catégorie " + (string)xLigneResa.Attribute("categ"));
            }

            XElement xFicheArticle = Accueil.FicheOfArticle(data, xArticle);
            if (xFicheArticle != null)
            {
                return Refus("L'article " + sEan + " est déjà sorti sur la fiche skiman " + (string)xFicheArticle.Attribute("code"));
            }

            XElement xFiche;
            if (sCodeFiche.Length > 0)
            {
                xFiche = Accueil.Fiche(data, sCodeFiche);
                if (xFiche == null || (string)xFiche.Attribute("etat") != "ouverte")
                {
                    return Refus("Fiche skiman " + sCodeFiche + " inconnue ou déjà validée");
                }
            }
            else
            {
                xFiche = Accueil.FicheOuverte(data, (string)xResa.Attribute("code")) ?? Accueil.NewFiche(data, (string)xResa.Attribute("code"), (string)xResa.Attribute("client"));
            }

            // Un nouveau pointage de la ligne remplace le précédent
            xFiche.Elements("Ligne").Where(l => (string)l.Attribute("ligneResa") == sN).Remove();
            XElement xLigne = Accueil.AddLigne(xFiche, xArticle, sN, (string)xLigneResa.Attribute("prenom"));
            xResa.SetAttributeValue("etat", "U");

            bool bReglage = (string)Accueil.Categorie(data, (string)xArticle.Attribute("categ"))?.Attribute("reglage") == "1";
            return new XElement(Root,
                new XElement("retour", 1),
                new XElement("codeFicheSkiman", (string)xFiche.Attribute("code")),
                new XElement("codeArticle", sEan),
                new XElement("indiceFicheSkiman", (string)xLigne.Attribute("indice")),
                new XElement("reglageSaisie", bReglage ? 1 : 0),
                new XElement("Params", xLigneResa.Elements("Param").Select(p => new XElement("Param",
                    new XElement("Index", (string)p.Attribute("index")),
                    new XElement("Valeur", (string)p.Attribute("valeur"))))));
        }

        private XElement Refus(string sMessage)
        {
            return new XElement(Root, new XElement("retour", 0), new XElement("msg", sMessage));
        }
        #endregion
    }
}
