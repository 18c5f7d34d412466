/*
 * Pairs a server URI with the X509Certificate2 it presented and gives the pair value equality, so
 * list Contains checks find a repeated pair. Two instances match only when both the URI and the
 * certificate compare equal.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Gardalor.Security
{
    [Serializable]
    [GardalorSerializable]
    public class ServerSslCertificate : IEquatable<ServerSslCertificate>
    {
        public ServerSslCertificate(Uri serverUri, X509Certificate2 x509Certificate2)
        {
            ServerUri = serverUri;
            X509Certificate2 = x509Certificate2;
        }

        public Uri ServerUri { get; }

        public X509Certificate2 X509Certificate2 { get; }

        public bool Equals(ServerSslCertificate other)
        {
            if (other == null)
            {
                return false;
            }

            var uriNotEquals = !ServerUri.Equals(other.ServerUri);
            if (uriNotEquals)
            {
                return false;
            }

            // X509Certificate.Equals compares issuer and serial number, so a wrapper built anew
            // for the same certificate still matches.
            var certificateNotEquals = !X509Certificate2.Equals(other.X509Certificate2);
            if (certificateNotEquals)
            {
                return false;
            }

            return true;
        }

        public override bool Equals(object obj)
        {
            var sslCertificate = obj as ServerSslCertificate;
            return Equals(sslCertificate);
        }

        public override int GetHashCode()
        {
            // XOR of both hashes gives equal pairs equal hash codes. A null URI or certificate
            // throws here and in Equals.
            return ServerUri.GetHashCode() ^ X509Certificate2.GetHashCode();
        }
    }
}
