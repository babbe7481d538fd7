// Stand-in for the Ellevik back-end server (not available here): builds the replies in the form the app's
// XmlSerializer reads them (BasicGetMessage: retour, message, error{numero, message}, Warning{numero, message}).
using System.Xml.Linq;

namespace EllevikServer
{
    public static class Reply
    {
        /// <summary>
        /// Réponse de succès : code retour, message (s'il y en a un) et contenu
        /// </summary>
        public static XElement Ok(string sRoot, int iRetour, string sMessage, params object[] content)
        {
            return new XElement(sRoot, new XElement("retour", iRetour), sMessage == null ? null : new XElement("message", sMessage), content);
        }

        /// <summary>
        /// Réponse d'erreur
        /// </summary>
        public static XElement Error(string sRoot, int iNumero, string sMessage)
        {
            return new XElement(sRoot, new XElement("error", new XElement("numero", iNumero), new XElement("message", sMessage)));
        }

        /// <summary>
        /// Réponse d'avertissement
        /// </summary>
        public static XElement Warning(string sRoot, int iNumero, string sMessage)
        {
            return new XElement(sRoot, new XElement("Warning", new XElement("numero", iNumero), new XElement("message", sMessage)));
        }
    }
}
