/*
 * Service that supplies an X.509 certificate on request.
 */
using System.Security.Cryptography.X509Certificates;

public interface ICertificateProvider : Gardalor.IService
{
	X509Certificate2 GetCertificate();
}
