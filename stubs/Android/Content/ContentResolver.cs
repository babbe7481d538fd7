// Stand-in for Mono.Android (not available here): Android.Content.ContentResolver, the handle that
// Android.Provider.Settings reads the system settings through.
namespace Android.Content
{
    /// <summary>
    /// Access to the content providers (here: the system settings).
    /// </summary>
    public class ContentResolver
    {
    }
}
