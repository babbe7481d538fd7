// Stand-in for rda.SocketsForPCL (Sockets.Plugin, not available here): the datagram handed to MessageReceived.
using System;

namespace Sockets.Plugin.Abstractions
{
    /// <summary>
    /// A received datagram and its sender.
    /// </summary>
    public class UdpSocketMessageReceivedEventArgs : EventArgs
    {
        #region Constructor
        public UdpSocketMessageReceivedEventArgs(string remoteAddress, string remotePort, byte[] byteData)
        {
            RemoteAddress = remoteAddress;
            RemotePort = remotePort;
            ByteData = byteData;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Address of the sender.
        /// </summary>
        public string RemoteAddress { get; private set; }

        /// <summary>
        /// Port of the sender.
        /// </summary>
        public string RemotePort { get; private set; }

        /// <summary>
        /// Bytes of the datagram.
        /// </summary>
        public byte[] ByteData { get; private set; }
        #endregion
    }
}
