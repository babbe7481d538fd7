using System.Net;
using System.Net.NetworkInformation;
using Android.App;
using Android.Content;
using Android.OS;
using ZenraDor.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(ZenraDor.Droid.IGetLocalIp_Android))]
namespace ZenraDor.Droid
{
    public class IGetLocalIp_Android : IGetLocalIp
    {
        public string GetIp()
        {
            var x = string.Empty;
            try
            {
                var host = Dns.GetHostEntry(Dns.GetHostName());
                foreach (var ip in host.AddressList)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        x = ip.ToString();
                        break;
                    }
                }
            }
            catch { }
            return x;
        }
    }
}
