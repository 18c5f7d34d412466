/*
 * Pairs a logger with a method that turns an info string into a formatted log line.
 */
using Gardalor;

public interface ILogFormatter
{
    IMcLogger Logger { get; }

    string GetFormattedLogStr(string info);
}
