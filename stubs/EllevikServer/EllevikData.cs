// Stand-in for the Ellevik back-end server (not available here): the server's data, loaded from the XML data file
// into memory (one section per area); the requests read and change it there, the file is never written.
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer
{
    public class EllevikData
    {
        #region Constructeur
        public EllevikData(string sDataFile)
        {
            this.Root = XDocument.Load(sDataFile).Root;
        }
        #endregion

        #region Accesseurs
        /// <summary>
        /// Élément racine des données
        /// </summary>
        public XElement Root { get; }

        /// <summary>
        /// Section des données d'un domaine (Connexion, ...)
        /// </summary>
        public XElement Section(string sName)
        {
            return this.Root.Element(sName);
        }

        /// <summary>
        /// Le serveur (id, nom, version)
        /// </summary>
        public XElement Serveur
        {
            get { return this.Section("Connexion").Element("Serveur"); }
        }

        /// <summary>
        /// Le magasin de ce code, null s'il n'existe pas
        /// </summary>
        public XElement Magasin(string sCode)
        {
            return this.Section("Connexion").Element("Magasins").Elements("Magasin").FirstOrDefault(m => (string)m.Attribute("code") == sCode);
        }

        /// <summary>
        /// Le terminal de cette adresse, null si le serveur ne le connaît pas
        /// </summary>
        public XElement Terminal(string sAddress)
        {
            return this.Section("Connexion").Element("Terminaux").Elements("Terminal").FirstOrDefault(t => (string)t.Attribute("adresse") == sAddress);
        }

        /// <summary>
        /// Enregistre un nouveau terminal avec le code suivant (PKTnn)
        /// </summary>
        public XElement AddTerminal(string sAddress)
        {
            XElement xTerminaux = this.Section("Connexion").Element("Terminaux");
            XElement xTerminal = new XElement("Terminal", new XAttribute("adresse", sAddress), new XAttribute("code", string.Format("PKT{0:00}", xTerminaux.Elements().Count() + 1)));
            xTerminaux.Add(xTerminal);
            return xTerminal;
        }
        #endregion
    }
}
