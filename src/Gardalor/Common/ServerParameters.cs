/*
 * Server address settings; the JSON keys ip, port and isSecure map onto these properties.
 */
using Newtonsoft.Json;

namespace Gardalor.Common
{
    public class ServerParameters
    {
        [JsonProperty("ip")]
        public string Ip { get; set; }

        [JsonProperty("port")]
        public int Port { get; set; }

        [JsonProperty("isSecure")]
        public bool IsSupportSecureConnection { get; set; }
    }
}
