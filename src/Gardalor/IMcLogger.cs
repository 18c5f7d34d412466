using System;

namespace Gardalor
{
    /// <summary>
    /// A named log of the application (one log file a name).
    /// </summary>
    public interface IMcLogger
    {
        string Name { get; }

        void LogInfo(string info);

        void LogError(string info);

        void LogDebug(string info);

        void LogException(Exception ex, string info);

        void LogInfoException(Exception ex, string info);

        void LogDebugException(Exception ex, string info);
    }
}
