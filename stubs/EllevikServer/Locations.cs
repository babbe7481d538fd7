// Stand-in for the Ellevik back-end server (not available here): the rental data read and changed by the return,
// exchange and rent-sheet messages: the items (by EAN or item code), the customers, and the rent sheets
// (FicheLocation elements, in any section of the data file) with their lines (Ligne: the item, the person it is for,
// paid or not, returned or not) and the poste they are open on, if any.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer
{
    public static class Locations
    {
        #region Articles et clients
        /// <summary>
        /// L'article de ce code (EAN ou code article), null s'il n'existe pas
        /// </summary>
        public static XElement Article(EllevikData data, string sCode)
        {
            return data.Section("Locations").Element("Articles").Elements("Article")
                .FirstOrDefault(a => !string.IsNullOrEmpty(sCode) && ((string)a.Attribute("ean") == sCode || (string)a.Attribute("code") == sCode));
        }

        /// <summary>
        /// Le client d'une fiche de location, null s'il n'existe pas
        /// </summary>
        public static XElement Client(EllevikData data, XElement xFiche)
        {
            return data.Section("Locations").Element("Clients").Elements("Client")
                .FirstOrDefault(c => (string)c.Attribute("code") == (string)xFiche.Attribute("client"));
        }

        /// <summary>
        /// Le client d'une fiche tel que l'envoie Ellevik : civilité, nom et prénom
        /// </summary>
        public static string NomClient(EllevikData data, XElement xFiche)
        {
            XElement xClient = Client(data, xFiche);
            return xClient == null ? string.Empty
                : (string)xClient.Attribute("civilite") + " " + (string)xClient.Attribute("nom") + " " + (string)xClient.Attribute("prenom");
        }
        #endregion

        #region Fiches de location
        /// <summary>
        /// La fiche de location de ce code, null si elle n'existe pas
        /// </summary>
        public static XElement Fiche(EllevikData data, string sCode)
        {
            return data.Root.Descendants("FicheLocation").FirstOrDefault(f => !string.IsNullOrEmpty(sCode) && (string)f.Attribute("code") == sCode);
        }

        /// <summary>
        /// Les lignes des fiches de location où l'article est sorti (pas encore retourné)
        /// </summary>
        public static IEnumerable<XElement> LignesSorties(EllevikData data, XElement xArticle)
        {
            return data.Root.Descendants("FicheLocation").Elements("Ligne")
                .Where(l => (string)l.Attribute("article") == (string)xArticle.Attribute("ean") && !EstRetournee(l));
        }

        /// <summary>
        /// La ligne est-elle retournée ?
        /// </summary>
        public static bool EstRetournee(XElement xLigne)
        {
            return (string)xLigne.Attribute("retourne") == "1";
        }

        /// <summary>
        /// Message si la fiche est ouverte sur un poste, null sinon
        /// </summary>
        public static string MessageOuverte(EllevikData data, XElement xFiche)
        {
            string sPoste = (string)xFiche.Attribute("poste");
            if (string.IsNullOrEmpty(sPoste))
            {
                return null;
            }

            XElement xPoste = data.Section("Connexion").Descendants("Poste").FirstOrDefault(p => (string)p.Attribute("code") == sPoste);
            return "La fiche de location " + (string)xFiche.Attribute("code") + " est ouverte sur le poste "
                + (xPoste == null ? sPoste : (string)xPoste.Attribute("libelle") + " (" + sPoste + ")") + ".";
        }
        #endregion
    }
}
