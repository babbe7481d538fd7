/*
 * Discovers peers on the local network over UDP and validates IP addresses typed in by the user.
 * FindAvailableConnectionAsync runs a sender and a receiver side by side. The receiver starts
 * listening, then signals the shared ConnectionEvent so the sender can broadcast a random
 * MessageId. For about three seconds, the receiver collects every distinct remote address that
 * sends back that same MessageId. CheckIpAddress uses the device's own IP to reject empty,
 * malformed or other-network private addresses, and returns a French error message.
 */
using ZenraDor.Helpers;
using ZenraDor.Interfaces;
using Sockets.Plugin;
using Sockets.Plugin.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenraDor.Platform.Common.Connection
{
    public class NetworkService : INetworkService
    {
        public NetworkService()
        {
            // Starts unsignaled, so SendAsync blocks until ReceiveAsync has begun listening; that
            // way a reply cannot arrive before anyone listens. Auto-reset means each Set releases
            // a single WaitOne.
            ConnectionEvent = new AutoResetEvent(false);
        }

        private AutoResetEvent ConnectionEvent { get; set; }

        /// <summary>
        /// Written by SendAsync and read by the receive handler; while it is still null, no reply
        /// matches.
        /// </summary>
        private string MessageId { get; set; }

        public async Task<List<string>> FindAvailableConnectionAsync()
        {
            // StartNew with an async delegate yields a nested task, so each result needs two
            // awaits.
            var sendTask = Task.Factory.StartNew(SendAsync);
            var receivedTask = Task.Factory.StartNew(ReceiveAsync);
            var remoteAddresses = await receivedTask;
            var addresses = await remoteAddresses;
            // Awaited after the receiver so that any exception raised while sending still
            // surfaces.
            await await sendTask;
            return addresses;
        }

        private async Task<List<string>> ReceiveAsync()
        {
            var receiver = new UdpSocketReceiver();
            var port = 7307;
            var remoteAddresses = new List<string>();
            receiver.MessageReceived += ((sender, args) =>
            {
                // Each byte is turned into one char, matching the byte-per-char encoding SendAsync
                // uses.
                var msg = string.Empty;
                for (int i = 0; i < args.ByteData.Length; i++)
                {
                    msg += Convert.ToChar(args.ByteData[i]);
                }

                if (msg.Equals(MessageId))
                {
                    // Duplicate replies from the same address are kept only once.
                    if (!remoteAddresses.Contains(args.RemoteAddress))
                    {
                        remoteAddresses.Add(args.RemoteAddress);
                    }
                }
            });
            try
            {
                await receiver.StartListeningAsync(port);
            }
            finally
            {
                // Set in finally so the sender is released even if StartListeningAsync throws.
                ConnectionEvent.Set();
            }
            // Keeps listening for 30 × 100 ms, about three seconds, before stopping.
            for (int i = 0; i < 30; i++)
            {
                await Task.Delay(100);
            }
            await receiver.StopListeningAsync();
            return remoteAddresses;
        }

        private async Task SendAsync()
        {
            var broadCastAddress = GetBroadcastAddress();
            // With no broadcast address, nothing is sent and MessageId stays null, so the result
            // is an empty list.
            if (!string.IsNullOrEmpty(broadCastAddress))
            {
                var port = 7306;
                // The random number is formatted as text and sent one byte per char; the receiver
                // compares replies against this exact string.
                MessageId = Convert.ToString(new Random().NextDouble() * 10000);
                byte[] data = new byte[MessageId.Length];
                for (int i = 0; i < MessageId.Length; i++)
                {
                    data[i] = Convert.ToByte(MessageId[i]);
                }
                var sender = new UdpSocketClient();
                // Blocks this worker thread until the receiver signals that it is listening.
                ConnectionEvent.WaitOne();
                await sender.SendToAsync(data, broadCastAddress, port);
            }
        }

        private string GetDeviceIp()
        {
            var deviceIpService = DependencyService.Get<IGetLocalIp>();
            return deviceIpService.GetIp();
        }

        public bool CheckDeviceIp()
        {
            var deviceIp = GetDeviceIp();
            return !string.IsNullOrEmpty(deviceIp) && !deviceIp.StartsWith("127");
        }

        private string GetBroadcastAddress()
        {
            var broadCastAddress = string.Empty;
            var deviceIp = GetDeviceIp();
            if (!string.IsNullOrEmpty(deviceIp) && string.Compare(deviceIp, "127.0.0.1") != 0)
            {
                var indexPoint = deviceIp.LastIndexOf('.');
                broadCastAddress = $"{deviceIp.Remove(indexPoint + 1)}255";
            }
            return broadCastAddress;
        }

        public bool CheckIpAddress(string inputIp, out string errorMsg)
        {
            errorMsg = string.Empty;
            var result = true;
            var ipPattern = RegexHelper.IpPatern;
            if (CheckDeviceIp())
            {
                if (!string.IsNullOrEmpty(inputIp))
                {
                    if (Regex.IsMatch(inputIp, ipPattern))
                    {
                        // Test if input ip is in same network as device ip
                        var deviceIp = GetDeviceIp();
                        if (!string.IsNullOrEmpty(deviceIp))
                        {
                            // Public addresses skip the same-network test and are accepted.
                            if (IsPrivateIp(inputIp))
                            {
                                if (!CheckIpInSameNetwork(inputIp, deviceIp))
                                {
                                    result = false;
                                    errorMsg = "L'adresse ip saisie n'est pas dans le même réseau que l'appareil";
                                }
                            }
                        }
                    }
                    else
                    {
                        result = false;
                        errorMsg = "Le format de l'adresse ip saisie est incorrect";
                    }
                }
                else
                {
                    result = false;
                    errorMsg = "Il n'y a aucune adresse ip de connexion";
                }
            }
            else
            {
                result = false;
                errorMsg = "Problème avec ip du Pocket. Etes-vous bien connecté au WIFI ?";
            }
            return result;
        }

        private bool IsPrivateIp(string ipAddress)
        {
            var privateIp = false;
            // int.Parse throws if a part is not numeric, and fewer than two parts would fail at
            // numbers[1].
            var numbers = ipAddress.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.Parse(s)).ToArray();
            /*** Private Network
             * 10.0.0.0/8
             * 172.16.0.0/12
             * 192.168.0.0/16
             */
            if (numbers[0] == 10 || numbers[0] == 192 && numbers[1] == 168 || numbers[0] == 172 && numbers[1] >= 16 && numbers[1] <= 31)
            {
                privateIp = true;
            }
            return privateIp;
        }

        private bool CheckIpInSameNetwork(string ip1, string ip2)
        {
            var isInSameNetwork = true;
            // Split ip1 in part
            var ip1Parts = ip1.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.Parse(s)).ToArray();

            // Split ip2 in part
            var ip2Parts = ip2.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.Parse(s)).ToArray();


            if (ip1Parts[0] == 10)
            {
                isInSameNetwork = ip1Parts[0] == ip2Parts[0];
            }
            else if (ip1Parts[0] == 192)
            {
                isInSameNetwork = ip1Parts[0] == ip2Parts[0] && ip1Parts[1] == ip2Parts[1];
            }
            else if (ip1Parts[0] == 172)
            {
                // For 172 addresses, it only checks that both second octets fall in 16..31,
                // without requiring them to be equal.
                isInSameNetwork = ip1Parts[0] == ip2Parts[0] && ip1Parts[1] >= 16 && ip1Parts[1] <= 31 && ip2Parts[1] >= 16 && ip2Parts[1] <= 31;
            }

            return isInSameNetwork;
        }
    }
}
