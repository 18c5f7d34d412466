/*
 * Immutable record of one connected client's IP, user name, client id and client type, all set in
 * the constructor. Only Ip, User and ClientType have public getters.
 */
using System;
using Gardalor.ClientServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Gardalor.Monitoring
{
    [Serializable]
    [GardalorSerializable]
    public class ConnectedClientInfo
    {
        private readonly string _ip;
        private readonly string _user;
        private readonly Guid _clientId;
        private readonly ClientType _clientType;

        public ConnectedClientInfo(string ip, string user, Guid clientId, ClientType clientType)
        {
            _ip = ip;
            _user = user;
            _clientId = clientId;
            _clientType = clientType;
        }

        public string Ip => _ip;
        public string User => _user;

        /// <summary>
        /// Json.NET writes ClientType under "clientType" as its enum name, not its number. Unknown
        /// is declared the default, and Populate, unlike Ignore, still writes the value when it
        /// equals that default.
        /// </summary>
        [JsonProperty("clientType", DefaultValueHandling = DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(ClientType.Unknown)]
        [JsonConverter(typeof(StringEnumConverter))]
        public ClientType ClientType => _clientType;
    }
}
