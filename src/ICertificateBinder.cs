/*
 * Service that binds an X.509 certificate to a given port.
 */
using System.Security.Cryptography.X509Certificates;

public interface ICertificateBinder : Gardalor.IService
{
	void BindCertificate(int port, X509Certificate2 certificate);
}
