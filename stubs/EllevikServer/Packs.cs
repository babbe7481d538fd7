// Stand-in for the Ellevik back-end server (not available here): the packs of the rent sheets, read and changed by the
// FixFinder and empty-pack messages. A pack is made of the lines (Ligne) of a rent sheet (FicheLocation) that carry the
// same pack number; a pack line without article is an empty pack element, waiting for an item.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer
{
    public static class Packs
    {
        #region Lignes de pack
        /// <summary>
        /// Les lignes de pack d'une fiche de location
        /// </summary>
        public static IEnumerable<XElement> Lignes(XElement xFiche)
        {
            return xFiche.Elements("Ligne").Where(l => l.Attribute("pack") != null);
        }

        /// <summary>
        /// Les éléments de pack de la fiche qui attendent encore un article
        /// </summary>
        public static IEnumerable<XElement> ElementsVides(XElement xFiche)
        {
            return Lignes(xFiche).Where(l => string.IsNullOrEmpty((string)l.Attribute("article")));
        }
        #endregion
    }
}
