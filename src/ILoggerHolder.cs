/*
 * Service that exposes an IMcLogger instance.
 */
using Gardalor;

public interface ILoggerHolder : IService
{
    IMcLogger Logger { get; }
}
