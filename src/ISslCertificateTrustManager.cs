/*
 * Service tracking untrusted server SSL certificates: it lists them, looks one up by server URL,
 * accepts or rejects them, and exposes a CertificatesChanged event.
 */
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Gardalor;
using Gardalor.Security;

public interface ISslCertificateTrustManager : IService
{
    event Action CertificatesChanged;

    IEnumerable<ServerSslCertificate> GetUntrustedSslCertificates();
    ServerSslCertificate GetServerUntrustedSslCertificate(string serverUrl);

    void RejectSslCertificate(ServerSslCertificate certificate);
    void AcceptSslCertificate(ServerSslCertificate certificate);


    /// <summary>
    /// Takes the certificate, chain and policy errors a .NET TLS validation callback supplies, plus
    /// the server URI.
    /// </summary>
    bool ValidateSslCertificate(Uri serverUri, X509Certificate2 x509Certificate2, X509Chain x509Chain, SslPolicyErrors sslPolicyErrors);
}
