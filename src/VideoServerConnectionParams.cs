using System;

/// <summary>
/// AllowMultiple lets one class carry several labels.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class LabelAttribute : Attribute
{
    private string _label;

    public LabelAttribute(string label)
    {
        Label = label;
    }

    public string Label
    {
        get { return _label; }
        set { _label = value; }
    }
}

/// <summary>
/// Values are fixed at construction and never range-checked here.
/// </summary>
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
