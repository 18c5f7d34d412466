/*
 * Service with separate calls to start and to stop server services.
 */
using Gardalor;

public interface IServerLifecycle : IService
{
    void StartServices();
    void StopServices();
}
