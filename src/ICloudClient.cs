using System;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.CloudIntegration;
using Gardalor.CloudIntegration.DataTransferObjects;

/// <summary>
/// Сервис, отвечающий за получение информации из облака
/// </summary>
public interface ICloudClient : IService
{
    /// <summary>
    /// Получить системную информацию сервера (как в инфо) по SSID
    /// </summary>
    /// <param name="accountCredentials">Учетные данные</param>
    /// <param name="ct">Токен для прерывания запроса</param>
    Task<CloudResponse<SystemInformation?>> GetSystemInfoAsync(CloudAccountCredentials accountCredentials, CancellationToken ct);

    /// <summary>
    /// Получить системную информацию сервера (как в инфо) по SSID
    /// </summary>
    /// <param name="accountCredentials">Учетные данные</param>
    Task<CloudResponse<SystemInformation?>> GetSystemInfo(CloudAccountCredentials accountCredentials);

    /// <summary>
    /// Проверить SSID на существование
    /// </summary>
    /// <param name="accountCredentials">Учетные данные</param>
    /// <param name="ct">Токен для прерывания запроса</param>
    Task<ICloudAccountInfo> GetAccountInfoAsync(CloudAccountCredentials accountCredentials, int timeout, CancellationToken ct);

    /// <summary>
    /// Регистрация системы в облаке
    /// </summary>
    /// <param name="accountCredentials">Учетные данные</param>
    Task<ICloudAccountInfo> UpdateSystemInfo(CloudAccountCredentials accountCredentials, SystemInformation systemInformation);

    /// <summary>
    /// Получить список серверов облака
    /// </summary>
    /// <param name="accountCredentials">Учетные данные</param>
    Task<CloudResponse<SignalServerInformation>> GetSignalServerInfo(CloudAccountCredentials accountCredentials, int timeout, Guid serverId);

    /// <summary>
    /// Получить список серверов облака
    /// </summary>
    /// <param name="accountCredentials">Учетные данные</param>
    Task<CloudResponse<SignalServerInformation>> GetSignalServers(CloudAccountCredentials accountCredentials, Guid serverId);

    /// <summary>
    /// Получить информацию о подключениях к комплексу
    /// </summary>
    /// <param name="accountCredentials">Учетные данные</param>
    Task<CloudResponse<CloudUserConnectionInformation?>> GetUserConnectionInfo(CloudAccountCredentials accountCredentials);
}
