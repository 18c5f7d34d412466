/*
 * Formats a log string and exposes the logger it is tied to.
 */
using Gardalor;


public interface ILogFormatter
{
    string GetFormattedLogStr(string info);
    IMcLogger Logger { get; }
}
