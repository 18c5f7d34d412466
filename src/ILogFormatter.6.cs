/*
 * Formats a log string and exposes the logger the formatter is tied to.
 */
using Gardalor;

public interface ILogFormatter
{
    IMcLogger Logger { get; }

    string GetFormattedLogStr(string info);
}
