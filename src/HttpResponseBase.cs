/*
 * Base response type that holds an HTTP status code set once at construction.
 */
using System.Net;

public class HttpResponseBase
{
    public HttpResponseBase(HttpStatusCode status)
    {
        Status = status;
    }

    public HttpStatusCode Status { get; private set; }
}
