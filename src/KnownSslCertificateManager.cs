/*
 * Decides which server certificates with policy errors the client still trusts, and holds the
 * undecided ones for the user. ValidateSslCertificate records an unknown certificate under its
 * lowercased URI string and raises CertificatesChanged. The user's answer comes back through
 * AcceptSslCertificate or RejectSslCertificate. Accepted certificates that are still in date go
 * into the current user's personal store. Accepted expired ones are trusted only in memory and are
 * forgotten on restart. Rejections are also held only in memory, and they are checked before
 * anything else.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Gardalor;
using Gardalor.Security;

public class KnownSslCertificateManager : IService, ISslCertificateTrustManager
{
    private readonly CertificateStore _sslTrustedManager;
    private readonly ConcurrentDictionary<string, ServerSslCertificate> _untrustedServerSslCertificates;
    /// <summary>
    /// Expired certificates the user accepted. They are kept here instead of the store and matched
    /// by URI and certificate together.
    /// </summary>
    private readonly List<ServerSslCertificate> _trustedCertificates;
    private readonly List<ServerSslCertificate> _rejectedCertificates;

    public KnownSslCertificateManager()
    {
        _sslTrustedManager = new CertificateStore(StoreName.My, StoreLocation.CurrentUser);
        _untrustedServerSslCertificates = new ConcurrentDictionary<string, ServerSslCertificate>();
        _trustedCertificates = new List<ServerSslCertificate>();
        _rejectedCertificates = new List<ServerSslCertificate>();
    }

    public event Action CertificatesChanged;

    public IEnumerable<ServerSslCertificate> GetUntrustedSslCertificates()
    {
        return _untrustedServerSslCertificates.Values.ToList();
    }

    public ServerSslCertificate GetServerUntrustedSslCertificate(string serverAddress)
    {
        var key = serverAddress.ToLowerInvariant();
        // The indexer throws KeyNotFoundException when the address has no pending certificate. The
        // address must be the URI's original string form.
        return _untrustedServerSslCertificates[key];
    }

    public void RejectSslCertificate(ServerSslCertificate sslCertificate)
    {
        _rejectedCertificates.Add(sslCertificate);
    }

    public void AcceptSslCertificate(ServerSslCertificate sslCertificate)
    {
        var key = sslCertificate.ServerUri.OriginalString.ToLowerInvariant();
        _untrustedServerSslCertificates.TryRemove(key, out _);

        var x509Certificate2 = sslCertificate.X509Certificate2;
        var certificateExpired = CertificateExpired(x509Certificate2);
        if (certificateExpired)
        {
            _trustedCertificates.Add(sslCertificate);
            return;
        }

        _sslTrustedManager.AddCertificate(x509Certificate2);
    }

    public bool ValidateSslCertificate(Uri uri, X509Certificate2 x509Certificate2, X509Chain x509Chain, SslPolicyErrors policyErrors)
    {
        if (policyErrors == SslPolicyErrors.None)
        {
            return true;
        }

        // Same key form as AcceptSslCertificate, so accepting a certificate clears its pending
        // entry.
        var key = uri.OriginalString.ToLowerInvariant();
        var untrustedSslCertificate = new ServerSslCertificate(uri, x509Certificate2);

        if (_rejectedCertificates.Contains(untrustedSslCertificate))
        {
            return false;
        }

        var certificateExpired = CertificateExpired(x509Certificate2);
        if (certificateExpired)
        {
            if (_trustedCertificates.Contains(untrustedSslCertificate))
            {
                return true;
            }

            _untrustedServerSslCertificates.TryAdd(key, untrustedSslCertificate);
            CertificatesChanged?.Invoke();
            return false;
        }

        if (_sslTrustedManager.ContainsCertificate(x509Certificate2))
        {
            return true;
        }

        // Replaces any earlier pending certificate for the same address with the latest one,
        // whereas the expired branch's TryAdd keeps the first.
        _untrustedServerSslCertificates.AddOrUpdate(key, untrustedSslCertificate, (s, certificate) => untrustedSslCertificate);
        CertificatesChanged?.Invoke();
        return false;
    }

    private bool CertificateExpired(X509Certificate2 ssl)
    {
        return DateTime.UtcNow > ssl.NotAfter;
    }
}
