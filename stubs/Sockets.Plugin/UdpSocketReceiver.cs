// Stand-in for rda.SocketsForPCL (Sockets.Plugin, not available here): UDP listener on System.Net.Sockets,
// raising MessageReceived for each datagram until StopListeningAsync.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Sockets.Plugin.Abstractions;

namespace Sockets.Plugin
{
    /// <summary>
    /// Listens for UDP datagrams on a port.
    /// </summary>
    public class UdpSocketReceiver
    {
        #region Fields
        UdpClient client;
        #endregion

        #region Events
        /// <summary>
        /// Raised (on the listening thread) for each datagram received.
        /// </summary>
        public event EventHandler<UdpSocketMessageReceivedEventArgs> MessageReceived;
        #endregion

        #region Methods
        /// <summary>
        /// Binds the port on every interface and starts receiving.
        /// </summary>
        public Task StartListeningAsync(int port)
        {
            client = new UdpClient(new IPEndPoint(IPAddress.Any, port));
            client.EnableBroadcast = true;
            var listening = client;
            Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        var received = await listening.ReceiveAsync().ConfigureAwait(false);
                        MessageReceived?.Invoke(this, new UdpSocketMessageReceivedEventArgs(
                            received.RemoteEndPoint.Address.ToString(), received.RemoteEndPoint.Port.ToString(), received.Buffer));
                    }
                }
                catch (ObjectDisposedException)
                {
                }
                catch (SocketException)
                {
                }
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// Stops receiving and frees the port.
        /// </summary>
        public Task StopListeningAsync()
        {
            client?.Dispose();
            client = null;
            return Task.CompletedTask;
        }
        #endregion
    }
}
