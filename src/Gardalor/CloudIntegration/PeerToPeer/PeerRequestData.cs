using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace Gardalor.CloudIntegration.PeerToPeer
{
    /// <summary>
    /// The head of an HTTP request sent over a peer channel: what the receiving side reads back as
    /// its request (method, url, headers, end points); the body travels in payload messages.
    /// </summary>
    [GardalorSerializable]
    [Serializable]
    public class PeerRequestData
    {
        public PeerRequestData()
        {
            Headers = new NameValueCollection();
            QueryString = new NameValueCollection();
            Cookies = new CookieCollection();
        }

        public string Method { get; set; }

        public string UserAgent { get; set; }

        public NameValueCollection Headers { get; set; }

        public NameValueCollection QueryString { get; set; }

        public CookieCollection Cookies { get; set; }

        public IPEndPoint LocalEndPoint { get; set; }

        public IPEndPoint RemoteEndPoint { get; set; }

        public Encoding ContentEncoding { get; set; }

        public long ContentLength64 { get; set; }

        public string ContentType { get; set; }

        public string RawUrl { get; set; }

        public Uri Url { get; set; }
    }
}
