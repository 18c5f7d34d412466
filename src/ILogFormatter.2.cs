/*
 * Exposes a logger and turns an info string into a formatted log string.
 */
using Gardalor;

public interface ILogFormatter
{
    IMcLogger Logger2 { get; }
    string GetFormattedLogStr(string info);
}
