// Stand-in for Mono.Android (not available here): Android.Content.PM.PackageManager, reading the package,
// versionCode and versionName from the app's AndroidManifest.xml copied beside the app's assemblies.
using System;
using System.IO;
using System.Xml.Linq;

namespace Android.Content.PM
{
    /// <summary>
    /// Information on the installed package (the app).
    /// </summary>
    public class PackageManager
    {
        #region Constants
        const string AndroidNamespace = "http://schemas.android.com/apk/res/android";
        #endregion

        #region Methods
        /// <summary>
        /// The package information of the app; NameNotFoundException for another package.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var info = ReadManifest();
            if (info.PackageName != packageName)
                throw new NameNotFoundException(packageName);
            return info;
        }

        /// <summary>
        /// Reads AndroidManifest.xml beside the app's assemblies.
        /// </summary>
        internal static PackageInfo ReadManifest()
        {
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root;
            return new PackageInfo
            {
                PackageName = (string)manifest.Attribute("package"),
                VersionCode = (int?)manifest.Attribute(XName.Get("versionCode", AndroidNamespace)) ?? 0,
                VersionName = (string)manifest.Attribute(XName.Get("versionName", AndroidNamespace))
            };
        }
        #endregion

        #region Nested types
        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
        #endregion
    }

    /// <summary>
    /// Package, version code and version name of the app.
    /// </summary>
    public class PackageInfo
    {
        public string PackageName { get; set; }
        public int VersionCode { get; set; }
        public string VersionName { get; set; }
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}
