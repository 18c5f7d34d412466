using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The server's SSL certificate expired (SslCertificateRenewer): the server's machine name and
    /// the certificate's name.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("8AF58424-B4EF-4ED5-A8F4-C412F4DABEE8")]
    public class SslCertificateExpiredEvent : RawEvent
    {
        public SslCertificateExpiredEvent(string serverName, string certificateName)
        {
            ServerName = serverName;
            CertificateName = certificateName;
        }

        public string ServerName { get; private set; }

        public string CertificateName { get; private set; }
    }
}
