namespace ZenraDor.Interfaces
{
    /// <summary>
    /// Informations sur l'appareil (fournies par la plateforme)
    /// </summary>
    public interface IGetDeviceInfo
    {
        /// <summary>
        /// Identifiant de l'appareil
        /// </summary>
        string GetDeviceID();
    }
}
