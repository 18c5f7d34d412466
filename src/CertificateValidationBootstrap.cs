/*
 * Installs a process-wide TLS server certificate check on ServicePointManager, or replaces it with
 * one that accepts every certificate. Each method overwrites the same static callback, so
 * whichever runs last decides. The installed check rejects senders that are not HttpWebRequest.
 * Hosts in the checked domain pass only with no policy errors, and a warning is logged when one is
 * rejected. All other hosts go to the given trust manager.
 */
using System.Net;
using System.Net.Security;

public static class CertificateValidationBootstrap
{
    public static void SetupServerCertificateValidationCallback(ISslCertificateTrustManager certificateTrustManager)
    {
        ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, x509Chain, sslPolicyErrors)
            =>
        {
            if (!(sender is HttpWebRequest httpWebRequest))
            {
                return false;
            }

            var uri = httpWebRequest.Address;
            if (HostDomainChecker.IsMacroscopHost(uri))
            {
                bool isValid = sslPolicyErrors == SslPolicyErrors.None;
                if (!isValid)
                {
                    var message = $"Untrusted ssl certificate was rejected from {uri} " +
                                  $"cause policy error code: {sslPolicyErrors}";
                    LogHost.LogWarning(message);
                }

                return isValid;
            }

            // The callback supplies a plain X509Certificate, so it is wrapped as an
            // X509Certificate2 for the trust manager.
            var securityCertificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(certificate);
            return certificateTrustManager.ValidateSslCertificate(uri, securityCertificate, x509Chain, sslPolicyErrors);
        };
    }

    public static void AcceptAllCertificates()
    {
        ServicePointManager.ServerCertificateValidationCallback = (o, certificate, x509Chain, sslPolicyErrors) =>
        {
            return true;
        };
    }
}
