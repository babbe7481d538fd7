using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenraDor.Platform.Common.Connection
{
    /// <summary>
    /// Recherche des serveurs Ellevik sur le réseau local et contrôle des adresses ip
    /// </summary>
    public interface INetworkService
    {
        /// <summary>
        /// Cherche les serveurs Ellevik qui répondent sur le réseau local
        /// </summary>
        /// <returns>Les adresses ip des serveurs trouvés</returns>
        Task<List<string>> FindAvailableConnectionAsync();

        /// <summary>
        /// Contrôle qu'une adresse ip est utilisable depuis l'appareil
        /// </summary>
        bool CheckIpAddress(string inputIp, out string errorMsg);
    }
}
