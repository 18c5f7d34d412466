/*
 * Installs a process-wide certificate check, overwriting any earlier callback. Senders that are
 * not HttpWebRequest, and hosts in the checked domain, must show no policy errors. A warning is
 * logged when a domain host is rejected. Every other HttpWebRequest host is accepted whatever its
 * policy errors.
 */
using System.Net;
using System.Net.Security;

public static class ServerCertificateValidationSetup
{
    public static void InstallCertificateCallback()
    {
        ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, x509Chain, sslPolicyErrors) =>
        {
            if (!(sender is HttpWebRequest request))
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            }

            var uri = request.Address;

            if (!HostDomainChecker.IsMacroscopHost(uri))
            {
                return true;
            }

            bool isInvalid = sslPolicyErrors != SslPolicyErrors.None;
            if (isInvalid)
            {
                var message = $"Untrusted ssl certificate was rejected from {uri} " + 
                              $"cause policy error code: {sslPolicyErrors}";
                LogHost.LogWarning(message);
            }

            return sslPolicyErrors == SslPolicyErrors.None;
        };
    }
}
