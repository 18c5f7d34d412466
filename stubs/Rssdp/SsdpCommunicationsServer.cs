// Stand-in for the NuGet package Rssdp (SSDP discovery), which no registry here serves: sends
// SSDP messages to the multicast group from one local address and port, and hands on every
// message received on that port (search answers) or on the group (device notifications).
// Written from its caller, Gardalor/Upnp/SsdpDeviceLocatorFactory.cs.
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Rssdp.Infrastructure
{
    public sealed class SsdpCommunicationsServer : IDisposable
    {
        internal const int MulticastPort = 1900;

        private readonly SocketFactory _socketFactory;
        private readonly int _localPort;
        private readonly object _syncObject = new object();
        private UdpClient _unicastSocket;
        private UdpClient _multicastSocket;

        public SsdpCommunicationsServer(SocketFactory socketFactory, int localPort)
        {
            if (socketFactory == null)
                throw new ArgumentNullException(nameof(socketFactory));

            _socketFactory = socketFactory;
            _localPort = localPort;
        }

        internal event Action<SsdpMessage, IPEndPoint> MessageReceived;

        internal string MulticastHost => _socketFactory.MulticastHost;

        internal void SendMulticast(string message)
        {
            UdpClient socket;
            lock (_syncObject)
            {
                if (_unicastSocket == null)
                {
                    _unicastSocket = _socketFactory.CreateUnicastSocket(_localPort);
                    Listen(_unicastSocket);
                }
                socket = _unicastSocket;
            }

            var bytes = Encoding.UTF8.GetBytes(message);
            socket.Send(bytes, bytes.Length, new IPEndPoint(_socketFactory.MulticastGroup, MulticastPort));
        }

        internal void BeginListeningForBroadcasts()
        {
            lock (_syncObject)
            {
                if (_multicastSocket != null)
                    return;

                _multicastSocket = _socketFactory.CreateMulticastSocket(MulticastPort);
                Listen(_multicastSocket);
            }
        }

        internal void StopListeningForBroadcasts()
        {
            UdpClient socket;
            lock (_syncObject)
            {
                socket = _multicastSocket;
                _multicastSocket = null;
            }
            socket?.Close();
        }

        public void Dispose()
        {
            StopListeningForBroadcasts();
            UdpClient socket;
            lock (_syncObject)
            {
                socket = _unicastSocket;
                _unicastSocket = null;
            }
            socket?.Close();
        }

        private bool IsOpen(UdpClient socket)
        {
            lock (_syncObject)
            {
                return socket == _unicastSocket || socket == _multicastSocket;
            }
        }

        private async void Listen(UdpClient socket)
        {
            while (IsOpen(socket))
            {
                UdpReceiveResult received;
                try
                {
                    received = await socket.ReceiveAsync().ConfigureAwait(false);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    // A closed socket ends the loop; an open one goes on receiving.
                    continue;
                }

                var message = SsdpMessage.Parse(received.Buffer);
                if (message == null)
                    continue;

                try
                {
                    MessageReceived?.Invoke(message, received.RemoteEndPoint);
                }
                catch (Exception error)
                {
                    Trace.TraceError("SSDP message handling failed: {0}", error);
                }
            }
        }
    }
}
