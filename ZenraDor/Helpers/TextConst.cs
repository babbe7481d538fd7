namespace ZenraDor.Helpers
{
    /// <summary>
    /// Constantes d'affichage
    /// </summary>
    public static class TextConst
    {
        /// <summary>
        /// Durées d'affichage des toasts, en secondes
        /// </summary>
        public static class TimeToast
        {
            /// <summary>
            /// Seconds, unlike the Settings delays, which are in milliseconds.
            /// </summary>
            public const int Long = 5;
        }
    }
}
