using System.Collections.Generic;
using System.Linq;

public static class LogWriterRegistry
{
    #region Private static fields
    private static readonly List<IComponentLogger> Loggers = new List<IComponentLogger>();
    #endregion

    #region Public static methods        
    /// <summary>
    /// Returns the logger with this name, creating one if none exists. The type argument only
    /// counts when the logger is first created; later calls with another T return the existing
    /// logger.
    /// </summary>
    public static IComponentLogger GetLogger<T>(string name) where T: struct
    {
        lock (Loggers)
        {
            foreach (var logger in Loggers)
            {
                if (logger.Name == name)
                    return logger;
            }

            CreateLogger<T>(name);

            foreach (var logger in Loggers)
            {
                if (logger.Name == name)
                    return logger;
            }
        }

        return null;
    }

    private static void CreateLogger<T> (string name)
         where T: struct
    {
        // The lock is re-entrant, so taking it again inside GetLogger is fine.
        lock (Loggers)
        {
            var loggerExisting = Loggers.FirstOrDefault(l => l.Name == name);
            if (loggerExisting != null)
            {
                return;
            }

            var logger = new Gardalor.Log.LogService.BinaryLogWriter<T>(name, LogHost.LogDirectory);
            Loggers.Add(logger);
        }
    }
    #endregion
}
