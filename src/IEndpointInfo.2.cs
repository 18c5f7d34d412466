/*
 * Provides an IP endpoint and a host name.
 */
using System.Net;

public interface IEndpointInfo
{
    IPEndPoint GetEndpoint();
    string GetHostName();
}
