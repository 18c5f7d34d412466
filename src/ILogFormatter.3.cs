/*
 * Turns info text into a formatted log string and exposes an IMcLogger.
 */
using Gardalor;

public interface ILogFormatter
{
    string GetFormattedLogStr(string info);
    IMcLogger Logger { get; }
}
