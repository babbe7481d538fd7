namespace ZenraDor.Helpers
{
    /// <summary>
    /// Codes retour des messages Ellevik
    /// </summary>
    public enum ReturnCodeEnum
    {
        /// <summary>
        /// Traitement effectué sans erreur ni avertissement
        /// </summary>
        AllOk = 10
    }
}
