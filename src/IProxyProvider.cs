using System.Net;
using Gardalor;
using Gardalor.Proxy;

/// <summary>
/// Фабрика установки настроек прокси
/// </summary>
public interface IProxyProvider : IService {
    /// <summary>
    /// Получает прокси с настройками
    /// </summary>
    /// <param name="settings">Настройки прокси</param>
    /// <returns>Настроенный прокси</returns>
    IWebProxy CreateWebProxy(ProxySettings settings);
}
