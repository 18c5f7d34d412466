/*
 * Exposes its logger and turns an info string into a formatted log string.
 */
using Gardalor;

public interface ILogFormatter {
    IMcLogger Logger { get; }
    string GetFormattedLogStr(string info);
}
