/*
 * Describes a server address, a port and a secure flag, read from or written to JSON under the
 * lowercase keys ip, port and isSecure.
 */
using Newtonsoft.Json;

public class ServerEndpoint
{
    private string _ip;
    private int _port;
    private bool _isSecure;

    [JsonProperty("ip")]
    public string Ip
    {
        get { return _ip; }
        set { _ip = value; }
    }

    [JsonProperty("port")]
    public int Port
    {
        get { return _port; }
        set { _port = value; }
    }

    [JsonProperty("isSecure")]
    public bool IsSecure
    {
        get { return _isSecure; }
        set { _isSecure = value; }
    }
}
