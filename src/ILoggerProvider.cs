/*
 * Service that gives access to an IMcLogger logger.
 */
using Gardalor;

public interface ILoggerProvider : IService
{
    IMcLogger Logger { get; }
}
