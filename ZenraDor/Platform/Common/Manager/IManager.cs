namespace ZenraDor.Platform.Common.Manager
{
    /// <summary>
    /// Gestionnaire d'une fonction échangeant avec Ellevik
    /// </summary>
    public interface IManager
    {
    }
}
