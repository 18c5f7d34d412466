/*
 * A service with a parameterless Reset.
 */
using Gardalor;

public interface IRefreshable : IService
{
    void Reset();
}
