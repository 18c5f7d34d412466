/*
 * Checks daily whether the configured SSL certificate has expired, removing a self-generated one
 * from the store and broadcasting an expiry event. Start caches the certificate and arms the
 * timer; Stop pauses it, and DisposeTimer releases it.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Gardalor;
using Gardalor.ConfigProviding;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Security;

public class SslCertificateRenewer
{
    private const int _chekStartTimeMsc = 1000;
    /// <summary>
    /// 1440 × 60 × 1000 = 86,400,000 ms, one day between checks.
    /// </summary>
    private const int _oneDayTimeMsc = 1440 * 60 * 1000;
    private readonly ISingleServerConfigReader _serverConfigReader;
    private readonly Timer _timer;
    private readonly CertificateStore _certificateStore;
    private SslCertificate _sslCertificate;
    public SslCertificateRenewer(ISingleServerConfigReader serverConfigReader)
    {
        _serverConfigReader = serverConfigReader;
        // Uses the current user's store when the guard is enabled, else the machine store.
        _certificateStore = new CertificateStore(StoreName.My, EnvironmentHelper.IsGuardEnabled() ? StoreLocation.CurrentUser : StoreLocation.LocalMachine);
        // Created disarmed until Start sets its schedule.
        _timer = new Timer(CheckSertificate, null, Timeout.Infinite, Timeout.Infinite);
    }

    public void Start()
    {
        var serverSettings = _serverConfigReader.TryGetServerSettings();
        // Read only here, so settings changes take effect after Start is called again.
        _sslCertificate = serverSettings?.SslCertificate;
        _timer.Change(_chekStartTimeMsc, _oneDayTimeMsc);
    }

    public void Stop()
    {
        _timer.Change(Timeout.Infinite, Timeout.Infinite);
    }

    public void DisposeTimer()
    {
        _timer?.Dispose();
    }

    private void CheckSertificate(object state)
    {
        if (_sslCertificate?.Info == null)
        {
            return;
        }

        // Continues only when the expiration date is at or before midnight today.
        if (!(_sslCertificate.Info.CertificateExpirationDate <= DateTime.Today))
        {
            return;
        }

        if (_sslCertificate.Type == CertificateType.SelfGenerated)
        {
            var ssl = _certificateStore.FindBySubject(_sslCertificate.Info.Name);
            if (ssl != null)
            {
                _certificateStore.RemoveCertificateFromStore(ssl);
            }
        }

        VideoServerFacade.DistributeCoreEvent(CoreEvent.CreateSystemEvent(
            new SslCertificateExpiredEvent(Environment.MachineName, _sslCertificate.Info.Name),
            SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Server)));
    }
}
