namespace ZenraDor.Platform.Common.Connection
{
    /// <summary>
    /// Connexion au serveur Ellevik
    /// </summary>
    public interface IEllevikConnection
    {
    }

    /// <summary>
    /// Gestionnaire de la connexion au serveur Ellevik
    /// </summary>
    public interface IConnectionManager
    {
    }
}
