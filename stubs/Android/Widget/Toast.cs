// Stand-in for Mono.Android (not available here): Android.Widget, imported by the Android head but not used
// by it; Toast is here so that the namespace exists (toasts of the app go through Acr.UserDialogs).
namespace Android.Widget
{
    /// <summary>
    /// A short message at the bottom of the screen.
    /// </summary>
    public sealed class Toast
    {
    }
}
