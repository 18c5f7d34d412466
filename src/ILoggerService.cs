/*
 * Service exposing an IMcLogger through its Logger property.
 */
using Gardalor;

public interface ILoggerService : IService
{
    IMcLogger Logger { get; }
}
