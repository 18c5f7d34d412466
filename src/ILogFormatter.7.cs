/// <summary>
/// Formats a log string from the given info and exposes a logger.
/// </summary>
public interface ILogFormatter
{
    Gardalor.IMcLogger Logger { get; }

    string GetFormattedLogStr(string info);
}
