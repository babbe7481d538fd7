/*
 * Returns the device's Android ID from secure settings as the Android implementation of
 * IGetDeviceInfo, resolved through the Xamarin.Forms dependency service.
 */
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using ZenraDor.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(ZenraDor.Droid.GetDeviceInfo_Android))]
namespace ZenraDor.Droid
{
    public class GetDeviceInfo_Android : IGetDeviceInfo
    {
        string IGetDeviceInfo.GetDeviceID()
        {
            return Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
        }
    }
}
