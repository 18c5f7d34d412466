/*
 * Service contract that adds a parameterless Initialize step to IService.
 */
using Gardalor;

public interface IInitializableService : IService
{
    void Initialize();
}
