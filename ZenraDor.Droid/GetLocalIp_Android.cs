/*
 * Finds a local IP address for shared code by resolving the device's own host name and picking an
 * address from the result.
 */
using System.Net;
using System.Net.NetworkInformation;
using Android.App;
using Android.Content;
using Android.OS;
using ZenraDor.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(ZenraDor.Droid.GetLocalIp_Android))]
namespace ZenraDor.Droid
{
    public class GetLocalIp_Android : IGetLocalIp
    {
        public string GetIp()
        {
            var sIp = string.Empty;
            try
            {
                var host = Dns.GetHostEntry(Dns.GetHostName());
                foreach (var ip in host.AddressList)
                {
                    // Only IPv4 addresses qualify, and the first one found is returned, so IPv6
                    // entries are skipped.
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        sIp = ip.ToString();
                        break;
                    }
                }
            }
            catch { }
            return sIp;
        }
    }
}
