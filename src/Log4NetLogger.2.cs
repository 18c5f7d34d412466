/*
 * Writes messages to a named log4net logger, routing error and debug text through LogInfo. LogInfo
 * drops everything once LogHost reports logging disabled, and runs the constructor's
 * eventLogAction once before the first write. The exception methods first walk the inner-exception
 * chain to raise the static OutOfMemoryOccurred event, then skip any chain that contains a thread
 * abort or interrupt. LogException and LogDebugException also set the static ExceptionLogged flag,
 * which all instances share, and pass the exception on to the individual debug logger when one was
 * given.
 */
using System;
using Gardalor;
using Gardalor.Commands;
using Gardalor.Commands.Errors;
using Gardalor.Commands.Events;
using Gardalor.Commands.Info;

using log4net;
using System.ServiceModel;

/// <summary>
/// Универсальный логгер
/// </summary>
class Log4NetLogger : IMcLogger
{
    readonly ILog log;
    readonly string name;
    readonly Action eventLogAction;
    bool eventLogged = false;

    IMcLogger individualDebugLogger;
    IMcLogger commonDebugLogger;
    public string Name
    {
        get { return name; }
    }

    /// <summary>
    /// Returns true only if no exception in the chain from e through its InnerException links is a
    /// thread abort or interrupt, so an abort wrapped inside another exception is still suppressed.
    /// </summary>
    static bool ShouldLog(Exception e)
    {
        if (e is System.Threading.ThreadAbortException || e is System.Threading.ThreadInterruptedException)
            return false;

        return e.InnerException == null || ShouldLog(e.InnerException);
    }

    public static event Action OutOfMemoryOccurred;

    /// <summary>
    /// Stops at the first OutOfMemoryException in the chain, so the event is raised at most once
    /// per call. Callers run it before ShouldLog, so it fires even for chains that are then not
    /// logged.
    /// </summary>
    static void CheckOutOfMemory(Exception x)
    {
        if (x is OutOfMemoryException)
        {
            RaiseOutOfMemoryOccurred();
        }

        else if (x.InnerException != null)
        {
            CheckOutOfMemory(x.InnerException);
        }
    }

    static void RaiseOutOfMemoryOccurred()
    {
        var handler = OutOfMemoryOccurred;

        if (handler != null) handler();
    }

    static bool exceptionLogged = false;
    public static bool ExceptionLogged
    {
        get
        {
            return exceptionLogged;
        }
        private set
        {
            exceptionLogged = value;
        }
    }
    object syncRoot = new object();
    internal Log4NetLogger(string name, Action eventLogAction, IMcLogger debudDividualLogger, IMcLogger debugCommonLogger)
    {
        this.eventLogAction = eventLogAction;
        this.name = name;
        log = LogManager.GetLogger(name);
        individualDebugLogger = debudDividualLogger;
        commonDebugLogger = debugCommonLogger;
    }

    public void LogInfo(string info)
    {
        if (LogHost.IsLoggingDisabled)
            return; // в процессе закрытия
        EnsureEventLogged();
        log.Info(info);
    }

    public void LogError(string info)
    {
        LogInfo(string.Format("ERROR\r\n{0}", info));
    }

    public void LogException(Exception ex, string info)
    {
        CheckOutOfMemory(ex);
        if (ShouldLog(ex) == false)
            return;
        ExceptionLogged = true;
        LogError(string.Format("{0}\r\n{1}", info, ex));
        if (individualDebugLogger != null)
            individualDebugLogger.LogException(ex, info);
    }

    public void LogDebug(string info)
    {
        if (!LogHost.IsDeepLoggingEnabled)
            return;
        LogInfo(string.Format("DEBUG\r\n{0}", info));
    }

    public void LogDebugException(Exception ex, string info)
    {
        CheckOutOfMemory(ex);
        if (ShouldLog(ex) == false)
            return;
        ExceptionLogged = true;
        LogDebug(string.Format("ERROR {0}\r\n{1}", info, ex));
        if (individualDebugLogger != null)
            individualDebugLogger.LogDebugException(ex, info);
    }

    public void LogInfoException(Exception ex, string info)
    {
        CheckOutOfMemory(ex);
        if (ShouldLog(ex) == false)
            return;
        LogInfo(string.Format("ERROR\r\n{0}\r\n{1}", info, ex));
    }

    /// <summary>
    /// The flag is set before the action runs. A throwing action is therefore not retried, and a
    /// reentrant LogInfo from inside the action returns early instead of recursing, since the lock
    /// lets the same thread back in.
    /// </summary>
    void EnsureEventLogged()
    {
        lock (syncRoot)
        {
            if (eventLogged)
                return;
            eventLogged = true;
            eventLogAction();
        }
    }
}
