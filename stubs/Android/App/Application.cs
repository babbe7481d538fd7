// Stand-in for Mono.Android (not available here): Android.App.Application.Context, the context of the app
// (package name and manifest, content resolver, broadcast receivers).
using Android.Content;

namespace Android.App
{
    /// <summary>
    /// The app's process-wide application object.
    /// </summary>
    public class Application
    {
        #region Properties
        /// <summary>
        /// Context of the app, alive for the whole process.
        /// </summary>
        public static Context Context { get; } = new Context();
        #endregion
    }
}
