namespace GisLogging
{
    /// <summary>
    /// Base of the TCP connections the server opens.
    /// </summary>
    public abstract class ConnectionBase
    {
    }
}
