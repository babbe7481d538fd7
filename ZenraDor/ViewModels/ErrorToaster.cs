namespace ZenraDor.ViewModels
{
    /// <summary>
    /// Durées d'affichage des toasters, en secondes
    /// </summary>
    public static class ErrorToaster
    {
        #region Constants

        /// <summary>
        /// Durée courte (celle par défaut des toasters)
        /// </summary>
        public const int LENGTH_SHORT = 3;

        /// <summary>
        /// Durée longue
        /// </summary>
        public const int LENGTH_LONG = 5;

        #endregion Constants
    }
}
