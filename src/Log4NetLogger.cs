/*
 * Implements IMcLogger on top of a log4net logger named after the caller. Logging setup is
 * deferred until the first message is written. Exception methods first scan the inner-exception
 * chain for out-of-memory errors and raise a static event. They then drop exceptions whose chain
 * contains thread-abort, thread-interrupt or SSL connection errors. Errors and debug messages are
 * written as info entries with a prefix, and some exception calls are also passed on to a forward
 * logger.
 */
using System;
using Gardalor;
using Gardalor.ClientServer.ClientLib;
using log4net;

internal class Log4NetLogger : IMcLogger
{
    private readonly ILog _log;

    private readonly string _name;

    /// <summary>
    /// Runs once, on the first message that gets past the disabled-logging check.
    /// </summary>
    private readonly Action _initializer;

    private bool _initialized;

    private readonly object _initLock = new object();

    private readonly IMcLogger _forwardLogger;

    private readonly IMcLogger _auxiliaryLogger;

    public string Name
    {
        get { return _name; }
    }
    
    /// <summary>
    /// Recurses through InnerException, so one filtered exception anywhere in the chain suppresses
    /// the whole entry.
    /// </summary>
    private static bool ShouldLog(Exception ex)
    {
        if (ex is System.Threading.ThreadAbortException || ex is System.Threading.ThreadInterruptedException 
                                                       || ex is SslServerConnectionException)
        {
            return false;
        }

        return ex.InnerException == null || ShouldLog(ex.InnerException);
    }
    
    public static event Action OutOfMemory;

    /// <summary>
    /// Raises OutOfMemory at most once per call, for the first OutOfMemoryException found walking
    /// down the chain.
    /// </summary>
    private static void CheckOutOfMemory(Exception ex)
    {
        if (ex is OutOfMemoryException)
        {
            RaiseOutOfMemory();
        }
        else if (ex.InnerException != null)
        {
            CheckOutOfMemory(ex.InnerException);
        }
    }

    private static void RaiseOutOfMemory()
    {
        // Copies the handler to a local so that an unsubscribe on another thread between the check
        // and the call cannot cause a null invocation.
        var handler = OutOfMemory;
        if (handler != null)
        {
            handler();
        }
    }

    public static bool IsOutOfMemory { get; private set; }

    internal Log4NetLogger(string name, Action initializer, IMcLogger forwardLogger, IMcLogger auxiliaryLogger)
    {
        _initializer = initializer;
        _name = name;
        _log = LogManager.GetLogger("main", name);
        _forwardLogger = forwardLogger;
        _auxiliaryLogger = auxiliaryLogger;
    }

    public void LogInfo(string info)
    {
        if (ErrorLogger.IsLoggingDisabled)
        {
            return;
        }

        EnsureInitialized();

        _log.Info(info);
    }
    
    public void LogError(string info)
    {
        // Goes through LogInfo, so errors are also skipped when ErrorLogger.IsLoggingDisabled is
        // set.
        LogInfo($"ERROR\r\n{info}");
    }
    
    public void LogException(Exception ex, string info)
    {
        CheckOutOfMemory(ex);

        if (!ShouldLog(ex))
        {
            return;
        }
        
        IsOutOfMemory = true;

        LogError($"{info}\r\n{ex}");

        // Only LogException and LogDebugException forward. LogInfoException writes locally only.
        if (_forwardLogger != null)
        {
            _forwardLogger.LogException(ex, info);
        }
    }

    public void LogDebug(string info)
    {
        // A debug exception passes the filters and is forwarded even when debug output is off, but
        // nothing is written locally.
        if (!ErrorLogger.IsDebugEnabled)
        {
            return;
        }
        
        LogInfo($"DEBUG\r\n{info}");
    }

    public void LogDebugException(Exception ex, string info)
    {
        CheckOutOfMemory(ex);

        if (!ShouldLog(ex))
        {
            return;
        }
        
        IsOutOfMemory = true;

        LogDebug($"ERROR {info}\r\n{ex}");

        if (_forwardLogger != null)
        {
            _forwardLogger.LogDebugException(ex, info);
        }
    }

    public void LogInfoException(Exception ex, string info)
    {
        CheckOutOfMemory(ex);

        if (!ShouldLog(ex))
        {
            return;
        }

        LogInfo($"ERROR\r\n{info}\r\n{ex}");
    }

    private void EnsureInitialized()
    {
        lock (_initLock)
        {
            if (_initialized)
            {
                return;
            }
            // The flag is set before the initializer runs, so a throwing initializer is not
            // retried. A log call from inside it on the same thread re-enters the lock and returns
            // at once.
            _initialized = true;
            _initializer();
        }
    }
}
