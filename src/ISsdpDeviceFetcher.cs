using System;
using System.Threading.Tasks;

using Rssdp;

/// <summary>
/// Предоставляет методы для получения информации об устройстве
/// </summary>
public interface ISsdpDeviceFetcher
{
    /// <summary>
    /// Получает информацию об обнаруженном устройстве
    /// </summary>
    /// <param name="discoveredSsdpDevice">Обнаруженное устройство с информацией, обнаруженной с помощью функции Djscovery</param>
    /// <param name="timeout">Таймаут ожидания ответа</param>
    /// <returns>SsdpDevice если информация получена, иначе null</returns>
    Task<SsdpDevice> GetAsync(DiscoveredSsdpDevice discoveredSsdpDevice, TimeSpan timeout);
}
