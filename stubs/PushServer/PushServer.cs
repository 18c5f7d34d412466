// Stand-in for the push server (ServerSettings.PushServerAddress) that the server's push agent hands its
// mobile push messages to, which can't be had here. It listens on 127.0.0.1, checks each session's identity
// packet, answers the handshake and keeps the framed messages that follow, through the code's own PushClient
// framing; it does not deliver them to phones.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PushServer
{
    public sealed class PushServerStandIn : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<object> _messages = new List<object>();

        public PushServerStandIn()
        {
            _listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "PushServerStandIn" }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Each session's messages in order: its state word, its user, then what it pushed.
        /// </summary>
        public List<object> Messages
        {
            get { lock (_messages) return new List<object>(_messages); }
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var socket = _listener.AcceptSocket();
                    new Thread(() => Serve(socket)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Serve(Socket socket)
        {
            var stream = new NetworkStream(socket, true);
            var session = new PushClient();
            try
            {
                var identity = new byte[42];
                for (int read = 0, n; read < identity.Length; read += n)
                {
                    if ((n = stream.Read(identity, read, identity.Length - read)) == 0)
                        return;
                }
                if (Encoding.ASCII.GetString(identity, 4, 4) != "pgnt")
                    return;
                session.Connect(stream);
                session.SendMessage(new byte[] { 4, 3, 2, 1 });
                object message;
                while ((message = session.ReadMessage()) != null)
                {
                    lock (_messages)
                        _messages.Add(message);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                session.Close();
                stream.Close();
            }
        }
    }
}
