using Android.Content;

namespace ZenraDor.Droid.Renderers
{
    /// <summary>
    /// Affichage d'une CustomPopup au-dessus de l'activité. Rien n'est dessiné :
    /// la popup est montrée avec l'écran courant à partir de la pile de PopupNavigation.
    /// </summary>
    public class CustomPopupRenderer
    {
        public CustomPopupRenderer(Context context)
        {
            Context = context;
        }

        /// <summary>
        /// Le contexte (l'activité) d'affichage
        /// </summary>
        public Context Context { get; }
    }
}
