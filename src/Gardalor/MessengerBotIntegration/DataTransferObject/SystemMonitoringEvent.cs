/*
 * System monitoring event with its type, source id and name, time and system token.
 */
using System;
using Newtonsoft.Json;

namespace Gardalor.MessengerBotIntegration.DataTransferObject
{
    [Serializable]
    [GardalorSerializable]
    public class SystemMonitoringEvent
    {
        public SystemMonitoringEventTypes EventType { get; set; }
        public Guid EventSourceId { get; set; }
        /// <summary>
        /// Read and written as Time in JSON, not as LocalTime.
        /// </summary>
        [JsonProperty("Time")]
        public DateTime LocalTime { get; set; }
        public string EventSourceName { get; set; }
        public Guid SystemToken { get; set; }
    }
}
