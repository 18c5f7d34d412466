// Stand-in for Intel.UPNP, the Intel UPnP stack, which no registry serves: the local HTTP listener
// that takes the devices' event messages (GENA NOTIFY, a property set in the body) for the
// services that subscribed, one path per service.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Intel.UPNP
{
    internal static class UPnPEventListener
    {
        private static readonly Dictionary<string, UPnPService> Services = new Dictionary<string, UPnPService>();
        private static TcpListener _listener;

        /// <summary>
        /// Gives the service a callback URL on this machine's address; the listener starts with
        /// the first service.
        /// </summary>
        public static string Register(UPnPService service, IPAddress localAddress)
        {
            lock (Services)
            {
                if (_listener == null)
                {
                    _listener = new TcpListener(IPAddress.Any, 0);
                    _listener.Start();
                    Task.Run(AcceptLoop);
                }

                var path = "/" + Guid.NewGuid().ToString("N");
                Services[path] = service;
                return "http://" + localAddress + ":" + ((IPEndPoint)_listener.LocalEndpoint).Port + path;
            }
        }

        private static async Task AcceptLoop()
        {
            while (true)
            {
                var client = await _listener.AcceptTcpClientAsync().ConfigureAwait(false);
                _ = Task.Run(() => Serve(client));
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    var reader = new BinaryReader(stream);
                    var head = new StringBuilder();
                    while (!head.ToString().EndsWith("\r\n\r\n", StringComparison.Ordinal))
                        head.Append((char)reader.ReadByte());

                    var lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    var path = lines[0].Split(' ')[1];
                    int length = 0;
                    foreach (var line in lines)
                    {
                        if (line.StartsWith("CONTENT-LENGTH:", StringComparison.OrdinalIgnoreCase))
                            length = int.Parse(line.Substring(15).Trim());
                    }

                    var body = Encoding.UTF8.GetString(reader.ReadBytes(length));
                    UPnPService service;
                    lock (Services)
                        Services.TryGetValue(path, out service);

                    string status = "412 Precondition Failed";
                    if (service != null)
                    {
                        service.TakeEvent(XDocument.Parse(body).Root);
                        status = "200 OK";
                    }

                    var answer = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    stream.Write(answer, 0, answer.Length);
                }
                catch (Exception error)
                {
                    Trace.TraceWarning("UPnP event not read: {0}", error.Message);
                }
            }
        }
    }
}
