using Gardalor;

/// <summary>
/// Defines a formatter that produces a log string and exposes its logger.
/// </summary>
public interface ILogFormatter
{
    IMcLogger Logger { get; }

    string GetFormattedLogStr(string info);
}
