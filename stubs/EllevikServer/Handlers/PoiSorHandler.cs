// Stand-in for the Ellevik back-end server (not available here): the output control ("Pointage de sortie") and the
// ski setting of a skiman sheet line, request and reply root "PoiSor" (the app's OutputControlMessageFactory /
// OutputControlEntity, and wReglages' own exchange). Every request carries codeSkiman ("" opens a new sheet).
// "" action: adds the item "ean" (optional prenom, codeResa, codeClient); the line comes back (codeSkiman,
// indiceSkiman, code, lib, categ, taille, prenom, prenomSaisie, reglageSaisie, banalise); refused with msg / msgRebut
// and no code (already out, scrapped), erreur for an unknown item or sheet; msgEntretien warns but adds. "suppr":
// takes the item off. "valide": the given prenom goes on the lines "indices", the sheet is validated.
// "calculReglage": the setting from the wizards' choices (wiz/plot) by the table of the data (none: no reglage);
// "reglage": a manual setting. Both answer codeSkiman and keep the value on the line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class PoiSorHandler : IHandler
    {
        public string Root
        {
            get { return "PoiSor"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            string sCodeFiche = Accueil.Field(xRequest, "codeSkiman");
            XElement xFiche = Accueil.Fiche(data, sCodeFiche);
            XElement xLigne;

            switch ((string)xRequest.Attribute("action") ?? string.Empty)
            {
                case "":
                    return Add(xRequest, data, sCodeFiche, xFiche);

                case "suppr":
                    xLigne = xFiche?.Elements("Ligne").FirstOrDefault(l => (string)l.Attribute("article") == Accueil.Field(xRequest, "ean"));
                    if (xLigne == null || (string)xFiche.Attribute("etat") != "ouverte")
                    {
                        return new XElement(Root, Accueil.Erreur(-1, "L'article " + Accueil.Field(xRequest, "ean") + " n'est pas sur la fiche skiman " + sCodeFiche));
                    }

                    xLigne.Remove();
                    return new XElement(Root, new XElement("retour", 1), new XElement("codeSkiman", sCodeFiche));

                case "valide":
                    if (xFiche == null || (string)xFiche.Attribute("etat") != "ouverte")
                    {
                        return Accueil.Erreur(-1, "Fiche skiman " + sCodeFiche + " inconnue ou déjà validée");
                    }

                    string[] indices = Accueil.Field(xRequest, "indices").Split(';');
                    foreach (XElement x in xFiche.Elements("Ligne").Where(l => indices.Contains((string)l.Attribute("indice"))))
                    {
                        x.SetAttributeValue("prenom", Accueil.Field(xRequest, "prenom"));
                    }

                    Accueil.ValidFiche(data, xFiche);
                    return new XElement(Root, new XElement("retour", 1), new XElement("codeSkiman", sCodeFiche));

                case "calculReglage":
                case "reglage":
                    xLigne = xFiche?.Elements("Ligne").FirstOrDefault(l => (string)l.Attribute("indice") == Accueil.Field(xRequest, "indiceSkiman"));
                    if (xLigne == null)
                    {
                        return new XElement(Root, Accueil.Erreur(-1, "Ligne " + Accueil.Field(xRequest, "indiceSkiman") + " absente de la fiche skiman " + sCodeFiche));
                    }

                    if ((string)xRequest.Attribute("action") == "reglage")
                    {
                        return Manual(xRequest, xLigne, sCodeFiche);
                    }

                    string sReglage = Compute(xRequest, data);
                    if (sReglage != null)
                    {
                        xLigne.SetAttributeValue("reglage", sReglage);
                    }

                    return new XElement(Root, new XElement("calculreglage",
                        new XElement("codeSkiman", sCodeFiche),
                        new XElement("indiceSkiman", (string)xLigne.Attribute("indice")),
                        sReglage == null ? null : new XElement("reglage", sReglage)));

                default:
                    return new XElement(Root, Accueil.Erreur(-1, "Action " + (string)xRequest.Attribute("action") + " inconnue"));
            }
        }

        #region Méthodes
        /// <summary>
        /// Sort un article sur la fiche skiman (nouvelle si aucun code n'est donné)
        /// </summary>
        private XElement Add(XElement xRequest, EllevikData data, string sCodeFiche, XElement xFiche)
        {
            string sEan = Accueil.Field(xRequest, "ean");
            if (sCodeFiche.Length > 0 && (xFiche == null || (string)xFiche.Attribute("etat") != "ouverte"))
            {
                return new XElement(Root, Accueil.Erreur(-2, "Fiche skiman " + sCodeFiche + " inconnue ou déjà validée"));
            }

            XElement xArticle = Accueil.Article(data, sEan);
            if (xArticle == null)
            {
                return new XElement(Root, Accueil.Erreur(-1, "Article " + sEan + " inconnu"));
            }

            if ((string)xArticle.Attribute("etat") == "rebut")
            {
                return new XElement(Root, new XElement("retour", 0), new XElement("msgRebut", "L'article " + sEan + " est au rebut"));
            }

            XElement xFicheArticle = Accueil.FicheOfArticle(data, xArticle);
            if (xFicheArticle != null)
            {
                return new XElement(Root, new XElement("retour", 0), new XElement("msg", "L'article " + sEan + " est déjà sorti sur la fiche skiman " + (string)xFicheArticle.Attribute("code")));
            }

            if (xFiche == null)
            {
                xFiche = Accueil.NewFiche(data, Accueil.Field(xRequest, "codeResa"), Accueil.Field(xRequest, "codeClient"));
            }

            XElement xLigne = Accueil.AddLigne(xFiche, xArticle, string.Empty, Accueil.Field(xRequest, "prenom"));
            XElement xCategorie = Accueil.Categorie(data, (string)xArticle.Attribute("categ"));
            string sEntretien = (string)xArticle.Attribute("entretien");

            return new XElement(Root,
                new XElement("retour", 1),
                new XElement("codeSkiman", (string)xFiche.Attribute("code")),
                new XElement("indiceSkiman", (string)xLigne.Attribute("indice")),
                new XElement("code", (string)xArticle.Attribute("code")),
                new XElement("lib", (string)xArticle.Attribute("libelle")),
                new XElement("categ", (string)xArticle.Attribute("categ")),
                new XElement("taille", (string)xArticle.Attribute("taille")),
                new XElement("prenom", (string)xLigne.Attribute("prenom")),
                new XElement("prenomSaisie", (string)xCategorie?.Attribute("prenom") == "1" ? "O" : "N"),
                new XElement("reglageSaisie", (string)xCategorie?.Attribute("reglage") == "1" ? "O" : "N"),
                new XElement("banalise", (string)xArticle.Attribute("banalise") == "1" ? "1" : "0"),
                string.IsNullOrEmpty(sEntretien) ? null : new XElement("msgEntretien", "L'article " + sEan + " doit passer à l'entretien : " + sEntretien));
        }

        /// <summary>
        /// Réglage manuel : un nombre positif, au plus la valeur la plus forte de la table
        /// </summary>
        private XElement Manual(XElement xRequest, XElement xLigne, string sCodeFiche)
        {
            double dReglage;
            if (!double.TryParse(Accueil.Field(xRequest, "reglage"), NumberStyles.Float, CultureInfo.InvariantCulture, out dReglage) || dReglage <= 0 || dReglage > 20)
            {
                return new XElement(Root, new XElement("msg", "Réglage " + Accueil.Field(xRequest, "reglage") + " hors des valeurs possibles (0 à 20)"));
            }

            xLigne.SetAttributeValue("reglage", dReglage.ToString(CultureInfo.InvariantCulture));
            return new XElement(Root,
                new XElement("codeSkiman", sCodeFiche),
                new XElement("indiceSkiman", (string)xLigne.Attribute("indice")),
                new XElement("reglage", dReglage.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Calcule le réglage : ligne de la table = la plus haute donnée par les choix qui donnent une ligne (poids,
        /// taille), décalée par les choix qui décalent (âge, type de skieur) ; colonne = celle du choix qui en donne une
        /// (longueur de semelle). Null si un choix manque ou si la case de la table est vide.
        /// </summary>
        private static string Compute(XElement xRequest, EllevikData data)
        {
            XElement xReglages = Accueil.Section(data).Element("Reglages");
            List<string> lignes = xReglages.Element("Table").Elements("Ligne").Select(l => (string)l.Attribute("code")).ToList();
            int iLigne = int.MaxValue;
            int iDecalage = 0;
            int iColonne = -1;

            foreach (XElement xWizard in xRequest.Element("wizards")?.Elements("wizard") ?? Enumerable.Empty<XElement>())
            {
                XElement xPlot = xReglages.Elements("Wizard").FirstOrDefault(w => (string)w.Attribute("wiz") == (string)xWizard.Element("wiz"))
                    ?.Elements("Plot").FirstOrDefault(p => (string)p.Attribute("cod") == (string)xWizard.Element("plot"));
                if (xPlot == null)
                {
                    return null;
                }

                if (xPlot.Attribute("ligne") != null)
                {
                    iLigne = Math.Min(iLigne, lignes.IndexOf((string)xPlot.Attribute("ligne")));
                }

                iDecalage += Accueil.Int(xPlot, "decalage");
                if (xPlot.Attribute("colonne") != null)
                {
                    iColonne = Accueil.Int(xPlot, "colonne") - 1;
                }
            }

            if (iLigne == int.MaxValue || iLigne < 0 || iColonne < 0)
            {
                return null;
            }

            iLigne = Math.Max(0, Math.Min(lignes.Count - 1, iLigne + iDecalage));
            string[] valeurs = ((string)xReglages.Element("Table").Elements("Ligne").ElementAt(iLigne).Attribute("valeurs")).Split(' ');
            return iColonne < valeurs.Length && valeurs[iColonne] != "-" ? valeurs[iColonne] : null;
        }
        #endregion
    }
}
