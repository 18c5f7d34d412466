using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;

/// <summary>
/// Получать список серверов, в которые входит этот сервер
/// </summary>
public interface IServerInfoProvider2 : IService
{
    /// <summary>
    /// Получить список всех серверов, в которые входит этот
    /// </summary>
    /// <returns>Список серверов</returns>
    Task<List<ServerInfoEx>> GetServerListAsync();
}
