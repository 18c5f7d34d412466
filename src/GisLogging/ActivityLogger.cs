using System;

namespace GisLogging
{
    /// <summary>
    /// A named log that components write their messages to.
    /// </summary>
    public interface ActivityLogger
    {
        void Info(string message);

        void Warn(string message);

        void Warn(Exception exception, string message);

        void Error(string message);

        void Error(Exception exception, string message);

        void Fatal(Exception exception, string message);
    }
}
