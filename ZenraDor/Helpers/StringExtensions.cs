using System;
using System.Net;

namespace ZenraDor.Helpers
{
    /// <summary>
    /// Méthodes d'extension sur les chaînes reçues d'Ellevik (noms et prénoms des clients)
    /// </summary>
    public static class StringExtensions
    {
        #region Public methods

        /// <summary>
        /// Remplace les caractères codés en HTML (&amp;eacute;, &amp;#39;...) par le caractère qu'ils représentent
        /// </summary>
        /// <param name="sText">chaîne reçue</param>
        /// <returns>chaîne sans code HTML</returns>
        public static string RemoveHTMLCharacters(this string sText)
        {
            // Null and empty pass through unchanged; e.g. "Ren&eacute;" becomes "René".
            return String.IsNullOrEmpty(sText) ? sText : WebUtility.HtmlDecode(sText);
        }

        /// <summary>
        /// Met en majuscule le premier caractère de la chaîne
        /// </summary>
        /// <param name="sText">chaîne à modifier</param>
        /// <returns>chaîne commençant par une majuscule</returns>
        public static string UppercaseFirstChar(this string sText)
        {
            if (String.IsNullOrEmpty(sText))
            {
                return sText;
            }

            // Only the first character changes, using the current culture; e.g. "jEAN" gives
            // "JEAN".
            return Char.ToUpper(sText[0]) + sText.Substring(1);
        }

        #endregion Public methods
    }
}
