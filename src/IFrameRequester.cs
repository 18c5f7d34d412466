/*
 * Service that sends a frame request to a given server endpoint.
 */
using Gardalor;

public interface IFrameRequester : IService
{
    void SendFrameRequest(ServerEndpoint endpoint);
}
