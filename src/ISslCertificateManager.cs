using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Gardalor.Security;

public interface ISslCertificateManager : Gardalor.IService
{
	/// <summary>
	/// The manager keeps a reference to every handler until it is removed, so short-lived
	/// subscribers should unsubscribe.
	/// </summary>
	event Action CertificatesChanged;

	IEnumerable<ServerSslCertificate> GetUntrustedSslCertificates();

	ServerSslCertificate GetServerUntrustedSslCertificate(string serverUrl);

	void RejectSslCertificate(ServerSslCertificate certificate);

	void AcceptSslCertificate(ServerSslCertificate certificate);

	/// <summary>
	/// The parameters follow RemoteCertificateValidationCallback, with the server Uri in place of
	/// the sender. That callback passes an X509Certificate, so adapting it to this method needs a
	/// conversion to X509Certificate2.
	/// </summary>
	bool ValidateSslCertificate(Uri serverUri, X509Certificate2 x509Certificate2, X509Chain x509Chain, SslPolicyErrors sslPolicyErrors);
}
