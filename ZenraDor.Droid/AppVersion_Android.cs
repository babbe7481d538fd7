/*
 * Exposes the installed app's version code and version name to shared code, registered as the
 * Android implementation of IAppVersion through the Xamarin.Forms dependency attribute.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZenraDor.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(ZenraDor.Droid.AppVersion_Android))]
namespace ZenraDor.Droid
{
    public class AppVersion_Android : IAppVersion
    {
        PackageInfo _appInfo;
        /// <summary>
        /// Package info is read once here, so each getter returns the values cached at
        /// construction.
        /// </summary>
        public AppVersion_Android()
        {
            var ctx = Android.App.Application.Context;
            _appInfo = ctx.PackageManager.GetPackageInfo(ctx.PackageName, 0);
        }

        public int GetBuildNumber()
        {
            return _appInfo.VersionCode;
        }

        public string GetVersionNumber()
        {
            return _appInfo.VersionName;
        }
    }
}
