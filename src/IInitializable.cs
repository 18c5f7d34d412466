/*
 * Service contract that adds one parameterless Initialize call to IService.
 */
using Gardalor;

public interface IInitializable : IService
{
    void Initialize();
}
