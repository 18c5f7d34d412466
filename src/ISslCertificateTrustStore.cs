/*
 * Service that tracks untrusted server SSL certificates. It lists them, finds one by server URL,
 * accepts or rejects them, and raises CertificateTrustChanged.
 */
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Gardalor;
using Gardalor.Security;

public interface ISslCertificateTrustStore : IService
{
    event Action CertificateTrustChanged;
    IEnumerable<ServerSslCertificate> GetUntrustedSslCertificates();
    ServerSslCertificate GetServerUntrustedSslCertificate(string serverUrl);
    void RejectSslCertificate(ServerSslCertificate certificate);
    void AcceptSslCertificate(ServerSslCertificate certificate);
    /// <summary>
    /// Takes the certificate, chain and SslPolicyErrors that .NET TLS validation supplies, plus the
    /// server Uri, and returns a bool verdict.
    /// </summary>
    bool ValidateSslCertificate(Uri serverUri, X509Certificate2 x509Certificate2, X509Chain x509Chain, SslPolicyErrors sslPolicyErrors);
}
