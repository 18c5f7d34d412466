/*
 * Disposable service that configures SSL from server settings and a port, and applies or returns
 * an SslCertificate.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.Security;
using System;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

public interface ISslProtector : IService, IDisposable
{
    /// <summary>
    /// The bool result reports whether SSL protection was configured for the given port.
    /// </summary>
    bool TryConfigureSslProtection(ServerSettings serverSettings, int sslPort);
    SslCertificate ApplyCertificate(SslCertificate certificate);
    SslCertificate GetCertificate();
}
