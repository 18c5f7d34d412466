/*
 * Serializable holder for two values supplied by its creator: a map from server Guid to last
 * config-storage connection time, and a UTC time for the storage itself.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gardalor.ConfigProviding
{
    /// <summary>
    /// Информация о время последних подключений клиентов на указанные сервера.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class TimedServersConnectionsInfo
    {
        /// <summary>
        /// OptionalField lets serialized data that lacks these fields still load. The map then
        /// stays null and the time stays default(DateTime), so readers should allow for both.
        /// </summary>
        [OptionalField]
        private readonly Dictionary<Guid, DateTime> _serverToLastConfigStorageConnectionTimeMap;
        public Dictionary<Guid, DateTime> ServerToLastConfigStorageConnectionTimeMap => _serverToLastConfigStorageConnectionTimeMap;

        [OptionalField]
        private readonly DateTime _currentStorageTimeUtc;

        public DateTime CurrentStorageTimeUtc => _currentStorageTimeUtc;

        /// <summary>
        /// Stores the dictionary reference as given, not a copy. The property hands back that same
        /// instance, so changes made by either side are visible to the other.
        /// </summary>
        public TimedServersConnectionsInfo(Dictionary<Guid, DateTime> serverToLastConfigStorageConnectionTimeMap, DateTime currentStorageTimeUtc)
        {
            _serverToLastConfigStorageConnectionTimeMap = serverToLastConfigStorageConnectionTimeMap;
            _currentStorageTimeUtc = currentStorageTimeUtc;
        }
    }
}
