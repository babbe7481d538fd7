// Stand-in for rda.SocketsForPCL (Sockets.Plugin, not available here): TCP client on System.Net.Sockets.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Sockets.Plugin
{
    /// <summary>
    /// TCP connection to a server; ReadStream and WriteStream are the connection's network stream.
    /// </summary>
    public class TcpSocketClient : IDisposable
    {
        #region Fields
        TcpClient client;
        NetworkStream stream;
        #endregion

        #region Properties
        /// <summary>
        /// Stream of the bytes the server sends.
        /// </summary>
        public Stream ReadStream
        {
            get { return stream; }
        }

        /// <summary>
        /// Stream of the bytes sent to the server.
        /// </summary>
        public Stream WriteStream
        {
            get { return stream; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Connects to the server at address:port.
        /// </summary>
        public async Task ConnectAsync(string address, int port)
        {
            client = new TcpClient();
            await client.ConnectAsync(address, port).ConfigureAwait(false);
            stream = client.GetStream();
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public Task DisconnectAsync()
        {
            Dispose();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Closes the connection and frees the socket.
        /// </summary>
        public void Dispose()
        {
            stream?.Dispose();
            client?.Dispose();
            stream = null;
            client = null;
        }
        #endregion
    }
}
