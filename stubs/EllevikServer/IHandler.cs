// Stand-in for the Ellevik back-end server (not available here): the contract of a message handler. Every
// non-abstract class of this assembly implementing IHandler is found at start (Server.Start) and answers the requests
// whose root element is its Root; to handle a new message, add a file Handlers/<Root>Handler.cs.
using System.Xml.Linq;

namespace EllevikServer
{
    public interface IHandler
    {
        /// <summary>
        /// Nom de l'élément racine des requêtes traitées
        /// </summary>
        string Root { get; }

        /// <summary>
        /// Répond à une requête (appelé sous le verrou des données)
        /// </summary>
        /// <param name="xRequest">La requête reçue</param>
        /// <param name="sDevice">L'adresse du terminal (son identité)</param>
        /// <param name="data">Les données du serveur</param>
        /// <returns>La réponse à renvoyer</returns>
        XElement Handle(XElement xRequest, string sDevice, EllevikData data);
    }
}
