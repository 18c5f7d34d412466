using Gardalor;

public interface ILoggable
{
    IMcLogger Logger { get; }

    string GetFormattedLogStr(string info);
}
