// Stand-in for the Ellevik back-end server (not available here): the data of the configured lists and inventories
// (Listes section): the catalogue of the items Ellevik knows (by EAN13), the lists synchronised from the pockets and
// the inventories of the shops; shared by the list (SynchronizeLists) and inventory (Inv, InvItm) messages.
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace EllevikServer
{
    public static class Listes
    {
        #region Constantes
        /// <summary>
        /// Format des dates brutes des listes (Date_creation, Date_modification, Date_ajout)
        /// </summary>
        public const string FormatDate = "yyyy-MM-dd HH:mm:ss";
        #endregion

        #region Catalogue et inventaires
        /// <summary>
        /// L'article du catalogue de cet EAN13, null s'il n'existe pas
        /// </summary>
        public static XElement Article(EllevikData data, string sEan)
        {
            return data.Section("Listes").Element("Catalogue").Elements("Article").FirstOrDefault(a => (string)a.Attribute("ean") == sEan);
        }

        /// <summary>
        /// L'inventaire de ce code, null s'il n'existe pas
        /// </summary>
        public static XElement Inventaire(EllevikData data, string sCode)
        {
            return data.Section("Listes").Element("Inventaires").Elements("Inventaire").FirstOrDefault(i => (string)i.Attribute("code") == sCode);
        }

        /// <summary>
        /// L'inventaire est-il un inventaire de location (LPO, LIN) ? sinon de vente (VPS, VRC, VZO)
        /// </summary>
        public static bool EstLocation(XElement xInventaire)
        {
            string sType = (string)xInventaire.Attribute("type");
            return sType == "LPO" || sType == "LIN";
        }
        #endregion

        #region Dates
        /// <summary>
        /// La date envoyée par le terminal : l'élément xs:dateTime s'il est renseigné, sinon la date brute, sinon maintenant
        /// </summary>
        public static DateTime Date(XElement xEntity, string sDateTime, string sBrute)
        {
            string sValeur = (string)xEntity.Element(sDateTime);
            if (!string.IsNullOrEmpty(sValeur))
            {
                return XmlConvert.ToDateTime(sValeur, XmlDateTimeSerializationMode.Local);
            }

            sValeur = (string)xEntity.Element(sBrute);
            if (!string.IsNullOrEmpty(sValeur))
            {
                return DateTime.ParseExact(sValeur, FormatDate, CultureInfo.InvariantCulture);
            }

            return DateTime.Now;
        }

        /// <summary>
        /// Une date gardée (format brut) en xs:dateTime
        /// </summary>
        public static string XsDate(string sBrute)
        {
            return XmlConvert.ToString(DateTime.ParseExact(sBrute, FormatDate, CultureInfo.InvariantCulture), XmlDateTimeSerializationMode.Unspecified);
        }
        #endregion
    }
}
