/*
 * Service that binds an X.509 certificate to a given network port.
 */
using System.Security.Cryptography.X509Certificates;
using Gardalor;

public interface ICertificateBinder : IService
{
    void BindCertificate(int port, X509Certificate2 certificate);
}
