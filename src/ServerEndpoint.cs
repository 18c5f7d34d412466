public partial class ServerEndpoint
{
    /// <summary>
    /// Both values are set once in the constructor and are only readable afterwards; port and
    /// priority are not range-checked.
    /// </summary>
    private readonly int _serverPort;
    private readonly int _serverPriority;

    public ServerEndpoint( int serverPort, int serverPriority )
    {
        _serverPort = serverPort;
        _serverPriority = serverPriority;
    }

    public int ServerPort
    {
        get
        {
            return _serverPort;
        }
    }

    public int ServerPriority
    {
        get
        {
            return _serverPriority;
        }
    }
}
