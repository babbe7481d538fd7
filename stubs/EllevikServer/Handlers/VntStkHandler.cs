// Stand-in for the Ellevik back-end server (not available here): stock and sales of the products, request root
// "VntStk" sent by the app's wStock page (GetStck: the product of a bar code, GetCousin: the products of the same brand
// and model). wStock reads the reply by tag search: <mags> (one <mag> a shop, <Actif> on the device's shop), then
// <prods> (one <prod> a size, grouped by product then colour) where each shop has its own tags Stk1..N, Vnt1..N,
// Rst1..N and PvTtc1..N in the order of <mags>. A <msg> is shown to the user, an <erreur> is an error.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class VntStkHandler : IHandler
    {
        public string Root
        {
            get { return "VntStk"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            XElement xStock = data.Section("Stock");
            XElement[] produits;

            switch ((string)xRequest.Attribute("action"))
            {
                case "GetStck":
                    string sEan = ((string)xRequest.Element("ean") ?? string.Empty).Trim().TrimStart('#');
                    if (sEan.Length == 0)
                    {
                        return Erreur(-2, "Aucun code barre fourni");
                    }

                    XElement xProduit = xStock.Elements("Produit").FirstOrDefault(p => p.Descendants("Taille").Any(t => (string)t.Attribute("ean") == sEan));
                    if (xProduit == null)
                    {
                        return new XElement(Root, new XElement("msg", "Aucun article ne correspond au code barre " + sEan));
                    }

                    produits = new[] { xProduit };
                    break;

                case "GetCousin":
                    string sCode = (string)xRequest.Element("CodeProduit");
                    XElement xOrigine = xStock.Elements("Produit").FirstOrDefault(p => (string)p.Attribute("code") == sCode);
                    if (xOrigine == null)
                    {
                        return Erreur(-3, "Le produit " + sCode + " n'existe pas");
                    }

                    produits = xStock.Elements("Produit").Where(p => (string)p.Attribute("marque") == (string)xOrigine.Attribute("marque")
                        && (string)p.Attribute("modele") == (string)xOrigine.Attribute("modele")).ToArray();
                    break;

                default:
                    return Erreur(-1, "Action " + (string)xRequest.Attribute("action") + " inconnue");
            }

            XElement xTerminal = data.Terminal(sDevice);
            string sMagActif = xTerminal == null ? null : (string)xTerminal.Attribute("magasin");
            string[] mags = data.Section("Connexion").Element("Magasins").Elements("Magasin").Select(m => (string)m.Attribute("code")).ToArray();

            return new XElement(Root,
                new XElement("mags", mags.Select(sMag => new XElement("mag",
                    new XElement("Cod", sMag),
                    new XElement("Lib", (string)data.Magasin(sMag).Attribute("libelle")),
                    sMag == sMagActif ? new XElement("Actif", "1") : null))),
                new XElement("prods", produits.SelectMany(p => p.Elements("Couleur").SelectMany(c => c.Elements("Taille").Select(t => Prod(p, c, t, mags))))));
        }

        #region Méthodes
        /// <summary>
        /// Une taille d'une couleur d'un produit, avec ses valeurs par magasin (balise vide si le magasin n'a rien)
        /// </summary>
        private static XElement Prod(XElement xProduit, XElement xCouleur, XElement xTaille, string[] mags)
        {
            XElement[] parMag = mags.Select(sMag => xTaille.Elements("Mag").FirstOrDefault(m => (string)m.Attribute("code") == sMag)).ToArray();

            // Les prix s'arrêtent au dernier magasin qui vend l'article
            int iNbPrix = parMag.Select((m, i) => (string)m?.Attribute("prix") == null ? 0 : i + 1).Max();

            return new XElement("prod",
                new XElement("Ean", (string)xTaille.Attribute("ean")),
                new XElement("Cod", (string)xProduit.Attribute("code")),
                new XElement("Lib", (string)xProduit.Attribute("libelle")),
                new XElement("Coul", (string)xCouleur.Attribute("nom")),
                new XElement("Tail", (string)xTaille.Attribute("nom")),
                Valeurs("Stk", parMag, "stk", parMag.Length),
                Valeurs("Vnt", parMag, "vnt", parMag.Length),
                Valeurs("Rst", parMag, "rst", parMag.Length),
                Valeurs("PvTtc", parMag, "prix", iNbPrix));
        }

        /// <summary>
        /// Les balises Nom1..NomN d'une valeur, une par magasin
        /// </summary>
        private static IEnumerable<XElement> Valeurs(string sNom, XElement[] parMag, string sAttribut, int iNombre)
        {
            return parMag.Take(iNombre).Select((m, i) => new XElement(sNom + (i + 1), (string)m?.Attribute(sAttribut)));
        }

        private static XElement Erreur(int iNumero, string sMessage)
        {
            return new XElement("erreur", new XElement("numero", iNumero), new XElement("message", sMessage));
        }
        #endregion
    }
}
