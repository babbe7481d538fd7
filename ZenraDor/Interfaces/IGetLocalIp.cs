namespace ZenraDor.Interfaces
{
    /// <summary>
    /// Adresse ip de l'appareil sur le réseau local (fournie par la plateforme)
    /// </summary>
    public interface IGetLocalIp
    {
        /// <summary>
        /// Adresse IPv4 de l'appareil, vide si inconnue
        /// </summary>
        string GetIp();
    }
}
