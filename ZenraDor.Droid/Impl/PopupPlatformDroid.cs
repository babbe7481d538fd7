namespace ZenraDor.Droid.Impl
{
    /// <summary>
    /// Côté Android de ZenraDor.Services.PopupNavigation. Les popups restent dans sa pile,
    /// que l'appareil affiche par-dessus l'écran : rien d'autre à faire ici.
    /// </summary>
    public class PopupPlatformDroid
    {
        /// <summary>
        /// Nothing to set up: popups stay in the shared navigation stack.
        /// </summary>
        public PopupPlatformDroid()
        {
        }
    }
}
