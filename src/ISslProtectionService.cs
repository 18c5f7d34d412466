/*
 * Disposable service that tries to set up SSL on a port from server settings, and reads or
 * replaces the certificate.
 */
using System;
using Gardalor;
using Gardalor.Common;
using Gardalor.Config;
using Gardalor.Security;

public interface ISslProtectionService : IService, IDisposable
{
    bool TryConfigureSslProtection(ServerSettings serverSettings, int sslPort); 
    SslCertificate ReplaceCertificate(SslCertificate certificate);
    SslCertificate GetCertificate();
}
