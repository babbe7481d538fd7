// Stand-in for the Ellevik back-end server (not available here): listens on TCP 7391 of the given address (request =
// UTF-8 text ended by one 0 byte; reply = UTF-8 text, then the connection is closed) and answers the UDP discovery
// (datagram received on port 7306, which the other servers of the LAN share; the same bytes sent back to the sender's
// address on port 7307 from the listen address). Each request goes to the IHandler of its root element.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace EllevikServer
{
    public class Server
    {
        #region Attributs
        private const int TcpPort = 7391;
        private const int DiscoveryPort = 7306;
        private const int DiscoveryReplyPort = 7307;

        private EllevikData data;
        private Dictionary<string, IHandler> handlers;
        private TcpListener tcpListener;
        private UdpClient udpReceiver;
        private UdpClient udpSender;
        private bool bStopped;
        #endregion

        #region Démarrage et arrêt
        /// <summary>
        /// Démarre le serveur
        /// </summary>
        /// <param name="sAddress">Adresse d'écoute</param>
        /// <param name="sDataFile">Fichier de données (par défaut Data/ellevik.xml à côté du programme)</param>
        public void Start(string sAddress, string sDataFile = null)
        {
            if (sDataFile == null)
            {
                sDataFile = Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "Data", "ellevik.xml");
            }

            this.data = new EllevikData(sDataFile);
            this.handlers = typeof(Server).Assembly.GetTypes()
                .Where(t => typeof(IHandler).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract)
                .Select(t => (IHandler)Activator.CreateInstance(t))
                .ToDictionary(h => h.Root);

            IPAddress ipAddress = IPAddress.Parse(sAddress);
            this.bStopped = false;
            this.tcpListener = new TcpListener(ipAddress, TcpPort);
            this.tcpListener.Start();
            // Several servers of the LAN each answer the discovery broadcast
            this.udpReceiver = new UdpClient();
            this.udpReceiver.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            this.udpReceiver.Client.Bind(new IPEndPoint(IPAddress.Any, DiscoveryPort));
            this.udpReceiver.EnableBroadcast = true;
            this.udpSender = new UdpClient(new IPEndPoint(ipAddress, 0));

            Task.Run(this.AcceptLoopAsync);
            Task.Run(this.DiscoveryLoopAsync);
        }

        /// <summary>
        /// Arrête le serveur
        /// </summary>
        public void Stop()
        {
            this.bStopped = true;
            this.tcpListener.Stop();
            this.udpReceiver.Close();
            this.udpSender.Close();
        }
        #endregion

        #region TCP
        private async Task AcceptLoopAsync()
        {
            try
            {
                while (true)
                {
                    TcpClient client = await this.tcpListener.AcceptTcpClientAsync();
                    _ = Task.Run(() => this.Answer(client));
                }
            }
            catch (Exception) when (this.bStopped)
            {
            }
        }

        private void Answer(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                MemoryStream request = new MemoryStream();
                byte[] chunk = new byte[4096];
                int iRead;

                while ((iRead = stream.Read(chunk, 0, chunk.Length)) > 0)
                {
                    int iEnd = Array.IndexOf(chunk, (byte)0, 0, iRead);
                    request.Write(chunk, 0, iEnd < 0 ? iRead : iEnd);
                    if (iEnd >= 0)
                    {
                        break;
                    }
                }

                string sDevice = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
                string sReply = this.Dispatch(Encoding.UTF8.GetString(request.ToArray()), sDevice);
                stream.Write(Encoding.UTF8.GetBytes(sReply));
                client.Client.Shutdown(SocketShutdown.Send);
            }
        }

        /// <summary>
        /// Passe la requête au gestionnaire de sa racine ; racine inconnue ou requête illisible : erreur nue
        /// </summary>
        private string Dispatch(string sRequest, string sDevice)
        {
            XElement xReply;
            XElement xRequest = null;

            try
            {
                xRequest = XElement.Parse(sRequest.TrimStart('\uFEFF'));
            }
            catch (XmlException)
            {
            }

            IHandler handler = null;
            if (xRequest == null)
            {
                xReply = new XElement("erreur", new XElement("numero", -1), new XElement("message", "Requête illisible"));
            }
            else if (!this.handlers.TryGetValue(xRequest.Name.LocalName, out handler))
            {
                xReply = new XElement("erreur", new XElement("numero", -1), new XElement("message", "Message " + xRequest.Name.LocalName + " inconnu"));
            }
            else
            {
                lock (this.data)
                {
                    xReply = handler.Handle(xRequest, sDevice, this.data);
                }
            }

            string sReply = xReply.ToString(SaveOptions.DisableFormatting);
            Console.WriteLine("{0} {1} {2} -> {3}", sDevice, xRequest?.Name.LocalName, (string)xRequest?.Attribute("action"), sReply);
            return sReply;
        }
        #endregion

        #region UDP
        private async Task DiscoveryLoopAsync()
        {
            try
            {
                while (true)
                {
                    UdpReceiveResult received = await this.udpReceiver.ReceiveAsync();
                    await this.udpSender.SendAsync(received.Buffer, received.Buffer.Length, new IPEndPoint(received.RemoteEndPoint.Address, DiscoveryReplyPort));
                }
            }
            catch (Exception) when (this.bStopped)
            {
            }
        }
        #endregion
    }
}
