// Stand-in for Xamarin.Forms (not available here): the platform-specific configuration namespaces, which the
// project only names in `using` lines (one marker type each so that the namespaces exist).

namespace Xamarin.Forms.PlatformConfiguration
{
    /// <summary>
    /// The Android platform (marker).
    /// </summary>
    public sealed class Android
    {
    }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    /// <summary>
    /// Android-specific settings of an application (marker).
    /// </summary>
    public static class Application
    {
    }
}
