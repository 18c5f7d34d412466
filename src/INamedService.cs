/*
 * Service that exposes a string name alongside the IService contract.
 */
using Gardalor;

public interface INamedService : IService
{
    string ServiceName { get; }
}
