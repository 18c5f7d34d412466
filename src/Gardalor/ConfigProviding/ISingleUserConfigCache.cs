using Gardalor.Config;
using System;

namespace Gardalor.ConfigProviding
{
    /// <summary>
    /// Определяет контракт на работу с кэшем конфигурации у клиента
    /// </summary>
    public interface ISingleUserConfigCache
    {
        /// <summary>
        /// Размещает указанную конфигурацию в кэше
        /// </summary>
        void SaveConfig(CommonConfig config);

        /// <summary>
        /// Возвращает конфигурацию из кэша по идентификатору конфигурации
        /// и идентификатору пользователя
        /// </summary>
        CommonConfig GetConfig(Guid configId, Guid userId);
    }
}
