// Stand-in for rda.SocketsForPCL (Sockets.Plugin, not available here): UDP sender on System.Net.Sockets.
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Sockets.Plugin
{
    /// <summary>
    /// Sends UDP datagrams, broadcast addresses included.
    /// </summary>
    public class UdpSocketClient
    {
        #region Methods
        /// <summary>
        /// Sends data to address:port.
        /// </summary>
        public async Task SendToAsync(byte[] data, string address, int port)
        {
            using (var client = new UdpClient())
            {
                client.EnableBroadcast = true;
                await client.SendAsync(data, data.Length, address, port).ConfigureAwait(false);
            }
        }
        #endregion
    }
}
