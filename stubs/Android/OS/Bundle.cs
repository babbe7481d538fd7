// Stand-in for Mono.Android (not available here): Android.OS.Bundle, the saved state handed to OnCreate
// (the device starts the app afresh, with null).
namespace Android.OS
{
    /// <summary>
    /// Saved state of an activity.
    /// </summary>
    public sealed class Bundle
    {
    }
}
