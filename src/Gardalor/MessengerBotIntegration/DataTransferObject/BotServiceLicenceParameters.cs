/*
 * Licence details for the bot service: login, maximum and current user counts, UTC expiry and
 * subscription status.
 */
using System;
using Newtonsoft.Json;

namespace Gardalor.MessengerBotIntegration.DataTransferObject
{
    [Serializable]
    [GardalorSerializable]
    public class BotServiceLicenceParameters
    {
        public string Login { get; set; }
        public int MaxUserCount { get; set; }
        public int CurrentUsersCount { get; set; }
        public DateTime ExpirationDateTimeUtc { get; set; }
        /// <summary>
        /// Reads and writes the status as its enum member name, not as its number.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [JsonProperty(nameof(SubscribtionStatus))]
        public SubscribtionStatus SubscribtionStatus { get; set; }
    }
}
