/*
 * Log sink contract with a name and info logging, plus a service exposing the logger.
 */
using Gardalor;

public interface ILogSink
{
    string Name { get; }
    void LogInfo(object data);
}

public interface ILoggingService : IService
{
    IMcLogger Logger { get; }
}
