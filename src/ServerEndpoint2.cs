/*
 * JSON-mapped server endpoint: IP, port and a secure-connection flag, under lowercase JSON names.
 */
using Newtonsoft.Json;

public class ServerEndpoint2
{
    [JsonProperty("ip")]
    public string Ip { get; set; }

    [JsonProperty("port")]
    public int Port { get; set; }
    
    [JsonProperty("isSecure")]
    public bool IsSecure { get; set; }
}
