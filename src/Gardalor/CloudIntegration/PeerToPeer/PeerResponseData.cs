using System;
using System.Collections.Specialized;
using System.Text;

namespace Gardalor.CloudIntegration.PeerToPeer
{
    /// <summary>
    /// The head of an HTTP response sent back over a peer channel: status, headers and how the
    /// body that follows in payload messages is framed.
    /// </summary>
    [GardalorSerializable]
    [Serializable]
    public class PeerResponseData
    {
        public PeerResponseData()
        {
            Headers = new NameValueCollection();
        }

        public int StatusCode { get; set; }

        public NameValueCollection Headers { get; set; }

        public string ContentType { get; set; }

        public Encoding ContentEncoding { get; set; }

        public long ContentLength64 { get; set; }

        public bool SendChunked { get; set; }

        public bool KeepAlive { get; set; }
    }
}
