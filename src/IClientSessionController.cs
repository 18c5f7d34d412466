/*
 * Service with write-only session and enabled setters, initialized with a server endpoint and
 * later shut down.
 */
using Gardalor.Frames;

public interface IClientSessionController : Gardalor.IService
{
    IEntityResolver CurrentSession { set; }
    bool IsEnabled { set; }
    void Initialize(ServerEndpoint endpoint);
    void Shutdown();
}
