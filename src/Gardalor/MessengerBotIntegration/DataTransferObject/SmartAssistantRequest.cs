/*
 * Request carrying a type, untyped parameters, a request id, a login and password, and a user
 * type.
 */
using System;
using Newtonsoft.Json;

namespace Gardalor.MessengerBotIntegration.DataTransferObject
{
    [Serializable]
    [GardalorSerializable]
    public class SmartAssistantRequest
    {
        public string Type { get; set; }
        
        public object Parameters { get; set; }
        
        public Guid RequestId { get; set; }
        
        public string Login { get; set; }
        
        public string Password { get; set; }

        /// <summary>
        /// UserType is read and written as its enum member name, not as a number.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public UserType UserType { get; set; }
    }
}
