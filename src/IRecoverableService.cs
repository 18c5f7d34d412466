/*
 * A service that can be restarted through a single method.
 */
using Gardalor;
using Gardalor.Config;

public interface IRecoverableService : IService
{
    void Restart();
}
