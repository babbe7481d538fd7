using System.Threading.Tasks;

namespace ZenraDor.Platform.Common.Connection
{
    /// <summary>
    /// Opérations de connexion au serveur Ellevik proposées aux écrans
    /// </summary>
    public interface IConnectionHelper : IConnectionService
    {
        /// <summary>
        /// Essaye de se reconnecter au dernier serveur et magasin
        /// </summary>
        Task<(bool isConnected, string message)> TryConnectionToPreviousAsync();

        /// <summary>
        /// Demande au serveur si le magasin de connexion peut être changé
        /// </summary>
        Task<(bool isCallEllevikOK, bool isChanged, string message)> IsConnectionChangeableAsync();

        /// <summary>
        /// Indique si une connexion est possible à l'adresse donnée (la dernière si null)
        /// </summary>
        bool IsConnectionPossible(out string sReturnedMess, string sAddr = null);
    }
}
