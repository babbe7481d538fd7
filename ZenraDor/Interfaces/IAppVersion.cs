namespace ZenraDor.Interfaces
{
    /// <summary>
    /// Version de l'application installée (fournie par la plateforme)
    /// </summary>
    public interface IAppVersion
    {
        /// <summary>
        /// Numéro de build
        /// </summary>
        int GetBuildNumber();

        /// <summary>
        /// Numéro de version
        /// </summary>
        string GetVersionNumber();
    }
}
