using Android.Content;

namespace ZenraDor.Droid.Renderers
{
    /// <summary>
    /// Affichage d'une CustomPopup au-dessus de l'activité. Rien n'est dessiné :
    /// la popup est montrée avec l'écran courant à partir de la pile de PopupNavigation.
    /// </summary>
    public class CustomPopupRenderer
    {
        /// <summary>
        /// Le contexte (l'activité) d'affichage
        /// </summary>
        private readonly Context context;

        /// <summary>
        /// Only keeps the display context given by the caller; this class draws nothing itself.
        /// </summary>
        public CustomPopupRenderer(Context context)
        {
            this.context = context;
        }
    }
}
