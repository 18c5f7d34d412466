using System;

using Gardalor;
using Gardalor.Config;
using Gardalor.Security;

/// <summary>
/// Also IDisposable, so whoever owns it must dispose it.
/// </summary>
public interface ISslConfigurator : IService, IDisposable
{
	/// <summary>
	/// Конфигурирует защищенное ssl-соединение для Tcp Message Listener и Envelope Message Listener
	/// </summary>
	/// <param name="serverSettings">настройки сервера</param>
	/// <param name="sslPort">порт по которому нужно будет осуществлять ssl-соединение</param>
	/// <returns>true - если все ок. false - если при конфигурировании не найден сертификат</returns>
	bool TryConfigureSslProtection( ServerSettings serverSettings, int sslPort );
	/// <summary>
	/// Returns a certificate, so callers should use the returned instance rather than their
	/// argument.
	/// </summary>
	SslCertificate ValidateSslCertificate( SslCertificate certificate );
	SslCertificate GetSslCertificate();
}
