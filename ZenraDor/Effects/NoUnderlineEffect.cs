/*
 * Xamarin.Forms routing effect, resolved on each platform by its registered name.
 */
using Xamarin.Forms;

namespace ZenraDor.Effects
{
    public class NoUnderlineEffect : RoutingEffect
    {
        public NoUnderlineEffect() : base("EntryEffects.NoUnderlineEffect")
        {
        }
    }
}
