using Gardalor.Log;
using System;

namespace Gardalor.Config
{
    public interface ISystemInfoProvider : IService
    {
        Guid GetSystemIdByServer(Guid serverId);
        /// <summary>
        /// Отдает название системы по идентификатору,
        /// либо отдает пустую строку, если система не найдена
        /// </summary>
        string GetSystemName(Guid systemId);
    }
}
