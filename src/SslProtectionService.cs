/*
 * Chooses, stores and binds the server's own TLS certificate. TryConfigureSslProtection gets a
 * certificate from GetSslCertificate, passes it to the binder for the port, and logs and returns
 * false on any exception. GetSslCertificate tries the configured subject from settings first. Next
 * it tries the default-named certificate. Failing both, it generates one and adds it to the store.
 * Falling back raises CertificateChanged with a self-generated description, and every successful
 * pick restarts the renewer. The store is the local machine's personal store, or the current
 * user's when guard mode is on.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.Security;

public class SslProtectionService : IService, IDisposable, ISslProtector
{
    private readonly SslCertificateRenewer _sslCertificateRenewer;
    private readonly ICertificateBinder _sslCertificateBinder;
    private readonly ICertificateProvider _sslSelfSignedCertificateGenerator;
    private readonly CertificateStore _certificateStore;

    public SslProtectionService(ICertificateBinder sslCertificateBinder, ICertificateProvider sslSelfSignedCertificateGenerator, ISingleServerConfigReader serverConfigReader)
    {
        var storeLocation = StoreLocation.LocalMachine;
        if (EnvironmentHelper.IsGuardEnabled())
        {
            storeLocation = StoreLocation.CurrentUser;
        }

        _certificateStore = new CertificateStore(StoreName.My, storeLocation);
        _sslCertificateBinder = sslCertificateBinder;
        _sslSelfSignedCertificateGenerator = sslSelfSignedCertificateGenerator;
        _sslCertificateRenewer = new SslCertificateRenewer(serverConfigReader);
    }

    public event Action<SslCertificate> CertificateChanged;

    public void Dispose()
    {
        _sslCertificateRenewer?.DisposeTimer();
    }

    public bool TryConfigureSslProtection(ServerSettings serverSettings, int sslPort)
    {
        // A zero or negative port means SSL is off, so nothing is looked up or bound.
        if (sslPort <= 0)
        {
            return false;
        }

        try
        {
            var certificate = GetSslCertificate(serverSettings);
            _sslCertificateBinder.BindCertificate(sslPort, certificate);
            return true;
        }
        catch (Exception exception)
        {
            LogHost.LogException(exception, "Error during configure ssl protection");
            return false;
        }
    }

    public SslCertificate ApplyCertificate(SslCertificate sslCertificate)
    {
        var certificateBytes = sslCertificate.Data.CertificateBytes;
        var certificatePassword = sslCertificate.Data.CertificatePassword;
        // MachineKeySet and PersistKeySet keep the private key persisted in the machine key set,
        // and Exportable allows exporting it later. Bad bytes or a wrong password throw here, and
        // null Data throws earlier.
        var certificate = new X509Certificate2(certificateBytes, certificatePassword,
            X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
        _certificateStore.AddCertificate(certificate);

        var info = new CertificateInfo(certificate.FriendlyName, certificate.NotAfter, certificate.Subject, certificate.Issuer);
        var defaultInfo = sslCertificate.DefaultInfo;
        // The result keeps the caller's default info and describes the stored certificate, but has
        // null Data, so bytes and password are not passed back.
        return new SslCertificate(CertificateType.UploadedByUser, defaultInfo, info, null);
    }

    public SslCertificate GetCertificate()
    {
        try
        {
            // Asks the provider without first searching the store, and reports failure as
            // EmptySslCertificate instead of throwing.
            var certificate = _sslSelfSignedCertificateGenerator.GetCertificate();
            _certificateStore.AddCertificate(certificate);
            return CreateSelfGeneratedSslCertificate(certificate);
        }
        catch (Exception exception)
        {
            LogHost.LogException(exception, "Error during creating ssl certificate");
            return SslCertificate.EmptySslCertificate;
        }
    }

    private static SslCertificate CreateSelfGeneratedSslCertificate(X509Certificate2 certificate)
    {
        var info = new CertificateInfo(certificate.FriendlyName, certificate.NotAfter, certificate.Subject, certificate.Issuer);
        // The same info fills both the default and current slots, so the two descriptions match.
        return new SslCertificate(CertificateType.SelfGenerated, info, info, null);
    }

    private X509Certificate2 GetSslCertificate(ServerSettings serverSettings)
    {
        X509Certificate2 certificate = null;
        if (serverSettings.SslCertificate?.Info != null)
        {
            var certificateName = serverSettings.SslCertificate.Info.Name;
            // Looks up by the Name field, which ApplyCertificate fills from the certificate's
            // Subject.
            certificate = _certificateStore.FindBySubject(certificateName);
        }

        if (certificate != null)
        {
            RestartRenewer();
            return certificate;
        }

        // The configured certificate is missing or not found, so fall back to the default name and
        // generate only if that is absent too. CertificateChanged fires on this path even when an
        // existing default certificate is reused.
        certificate = _certificateStore.FindBySubject(SslCertificate.DefaultCertName);
        if (certificate == null)
        {
            certificate = _sslSelfSignedCertificateGenerator.GetCertificate();
            _certificateStore.AddCertificate(certificate);
        }

        var sslCertificate = CreateSelfGeneratedSslCertificate(certificate);
        CertificateChanged?.Invoke(sslCertificate);
        RestartRenewer();
        return certificate;
    }

    private void RestartRenewer()
    {
        // Stopping first means each successful pick restarts the renewer from scratch.
        _sslCertificateRenewer.Stop();
        _sslCertificateRenewer.Start();
    }
}
