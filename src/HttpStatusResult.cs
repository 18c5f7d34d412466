/*
 * Wraps an HTTP status code that is fixed once the object is constructed.
 */
using System.Net;

public class HttpStatusResult
{
    private HttpStatusCode _status;

    public HttpStatusResult(HttpStatusCode status)
    {
        Status = status;
    }

    public HttpStatusCode Status { get => _status; private set => _status = value; }
}
