using System.Net;

/// <summary>
/// Network endpoint with a display name.
/// </summary>
public interface IEndpointInfo
{
    IPEndPoint GetEndPoint();
    string GetDisplayName();
}
