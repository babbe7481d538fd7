using Xamarin.Forms;

namespace ZenraDor.Pages.Controls
{
    /// <summary>
    /// Zone de saisie des codes (saisie manuelle à côté de la lecture par scanner)
    /// </summary>
    public class EntryKeyCosumingEvent : Entry
    {
    }
}
