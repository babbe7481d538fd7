// Stand-in for Xamarin.Forms.Platform.Android (not available here): Forms.Init, which registers the services
// named by the [assembly: Dependency(typeof(X))] attributes of the loaded assemblies in DependencyService.
using System;

namespace Xamarin.Forms
{
    /// <summary>
    /// Set-up of Xamarin.Forms on Android.
    /// </summary>
    public static class Forms
    {
        #region Methods
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            DependencyService.Initialize(AppDomain.CurrentDomain.GetAssemblies());
        }
        #endregion
    }
}
