namespace ZenraDor.ViewModels
{
    /// <summary>
    /// Choix de l'utilisateur dans le menu d'une liste ou d'un inventaire
    /// </summary>
    public enum UserChoises
    {
        /// <summary>
        /// Listed first, so it is the enum's default value (0).
        /// </summary>
        Unknown,
        Delete,
        Synchro,
        Return
    }
}
