using System;
using Newtonsoft.Json;

namespace Gardalor.ClientServer.WebSockets
{
    /// <summary>
    /// Базовая команда.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class BaseClientCommand
    {
        /// <summary>
        /// Id запроса.
        /// </summary>
        [JsonProperty("requestId")]
        public Guid RequestId { get; set; }
        
        /// <summary>
        /// Тип команды.
        /// </summary>
        [JsonProperty("commandType")]
        public CommandType CommandType { get; set; }
    }
}
