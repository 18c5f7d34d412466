/*
 * Disposable service that tries to set up SSL for server settings on a port and picks
 * certificates.
 */
using System;
using Gardalor;
using Gardalor.Config;
using Gardalor.Security;

public interface ISslConfigurator : IService, IDisposable
{
    bool TryConfigureSslProtection(ServerSettings serverSettings, int sslPort);

    SslCertificate SelectCertificate(SslCertificate certificate);

    SslCertificate GetCertificate();
}
