namespace GisLogging
{
    /// <summary>
    /// Base of the HTTP requests the server sends to devices.
    /// </summary>
    public abstract class HttpRequestBase
    {
    }
}
