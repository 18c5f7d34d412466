/*
 * Remote control service that is given settings and a remote flag, and can be started on an
 * endpoint and stopped.
 */
using Gardalor;

public interface IRemoteController : IService
{
    IRequestProcessor Settings { set; }
    bool IsRemoteEnabled { set; }
    void Start(ServerEndpoint endpoint);
    void Stop();
}
