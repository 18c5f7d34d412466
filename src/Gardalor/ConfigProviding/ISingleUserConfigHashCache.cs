using System;

namespace Gardalor.ConfigProviding
{
    /// <summary>
    /// Определяет контракт на работу с кэшом хешей конфигурации у клиента
    /// </summary>
    public interface ISingleUserConfigHashCache
    {
        /// <summary>
        /// Размещает указанный хеш конфигурации в кэше
        /// </summary>
        void SaveConfigHash(string configHash, Guid configId, Guid userId);

        /// <summary>
        /// Возвращает хеш конфигурации из кэша
        /// в необходимом формате
        /// </summary>
        string GetConfigHash(Guid configId, Guid userId);

        /// <summary>
        /// Clears every cached hash, for every configuration and user.
        /// </summary>
        void ClearCache();
    }
}
