// Stand-in for Mono.Android (not available here): Android.Runtime's [GeneratedEnum] and ResourceIdManager.
using System;

namespace Android.Runtime
{
    /// <summary>
    /// Marks a parameter or return value that Java sees as an int.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>
    /// Resource ids of the app.
    /// </summary>
    public static class ResourceIdManager
    {
        /// <summary>
        /// Updates the resource ids of library assemblies to the app's; the app's Resource class holds
        /// every id here (no library resources), so there is nothing to update.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
