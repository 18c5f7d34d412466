/*
 * Holds a server port and a connection limit, both fixed when constructed and exposed read-only.
 */
using System;

public class ServerEndpoint
{
    private readonly int _serverPort;
    private readonly int _maxConnections;

    public ServerEndpoint(int serverPort, int maxConnections)
    {
        _serverPort = serverPort;
        _maxConnections = maxConnections;
    }

    public int ServerPort => _serverPort;

    public int MaxConnections => _maxConnections;
}
