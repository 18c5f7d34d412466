/*
 * Exposes a logger and formats a log string from the given info.
 */
using Gardalor;

public interface ILogFormatter
{
    IMcLogger Logger { get; }
    string GetFormattedLogStr(string info);
}
