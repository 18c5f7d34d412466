namespace GisLogging
{
    /// <summary>
    /// Base of the HTTP responses the server receives from devices.
    /// </summary>
    public abstract class HttpResponseBase
    {
    }
}
