/*
 * Logger bound to one log4net logger, named as given, from the "main" repository. Every level
 * funnels into LogInfo, which skips work when logging is disabled and runs the supplied callback
 * once, on the instance's first write. Exception methods first scan the exception chain for
 * out-of-memory. They then filter out thread abort, thread interrupt and SSL connection exceptions
 * before writing and optionally forwarding the entry to another logger.
 */
using System;
using Gardalor;
using log4net;

internal class NamedLogger : IMcLogger
{
    private readonly ILog _log;
    private readonly string _name;
    private readonly Action _onFirstLog;
    private readonly object _syncRoot = new object();
    private bool _initialized;
    private IMcLogger _forwardLogger;
    private IMcLogger _secondaryLogger;
    private static bool _hasLoggedException;

    public string Name
    {
      get {
        return this._name;
      }
    }

    private static bool ShouldLog(Exception exception)
    {
      // Recurses down the InnerException chain, so an ignored type anywhere in the chain
      // suppresses the whole entry.
      return !(exception is System.Threading.ThreadAbortException) && !(exception is System.Threading.ThreadInterruptedException) && !(exception is Gardalor.ClientServer.ClientLib.SslServerConnectionException) && (exception.InnerException == null ||  NamedLogger.ShouldLog(exception.InnerException));
    }
    public static event Action OutOfMemory;

    /// <summary>
    /// Raises OutOfMemory at most once per call, for the first OutOfMemoryException found in the
    /// chain. It runs before the ShouldLog filter, so the event fires even for entries that are not
    /// written.
    /// </summary>
    private static void CheckOutOfMemory(Exception exception)
    {
      if (exception is OutOfMemoryException) {
        NamedLogger.RaiseOutOfMemory();
      }
      else {
        if (exception.InnerException == null)
          return;
        NamedLogger.CheckOutOfMemory(exception.InnerException);
      }
    }

    private static void RaiseOutOfMemory()
    {
      // Copied to a local so that an unsubscribe between the null check and the call cannot leave
      // a null delegate.
      Action action = NamedLogger.OutOfMemory;
      if (action == null)
        return;
      action();
    }

    /// <summary>
    /// Shared by every instance; set by LogException and LogDebugException but not by
    /// LogInfoException.
    /// </summary>
    public static bool HasLoggedException
    {
      get {
        return NamedLogger._hasLoggedException;
      }
      private set {
        NamedLogger._hasLoggedException = value;
      }
    }

    internal NamedLogger(
      string name,
      Action onFirstLog,
      IMcLogger forwardLogger,
      IMcLogger secondaryLogger)
    {
      this._onFirstLog = onFirstLog;
      this._name = name;
      this._log = log4net.LogManager.GetLogger("main", name);
      this._forwardLogger = forwardLogger;
      this._secondaryLogger = secondaryLogger;
    }

    public void LogInfo(string info)
    {
      if (LogHost.IsLoggingDisabled)
        return;
      this.EnsureInitialized();
      this._log.Info(info);
    }

    public void LogError(string info)
    {
      this.LogInfo(string.Format("ERROR\r\n{0}", info));
    }

    public void LogException(Exception ex, string info)
    {
      NamedLogger.CheckOutOfMemory(ex);
      if (!NamedLogger.ShouldLog(ex))
        return;
      NamedLogger.HasLoggedException = true;
      this.LogError(string.Format("{0}\r\n{1}", info, ex));
      if (this._forwardLogger == null)
        return;
      // The forward logger gets the caller's original text, not the ERROR-prefixed one.
      this._forwardLogger.LogException(ex, info);
    }

    public void LogDebug(string info)
    {
      // Deep logging gates debug entries, including those from LogDebugException.
      if (!LogHost.IsDeepLoggingEnabled)
        return;
      this.LogInfo(string.Format("DEBUG\r\n{0}", info));
    }

    public void LogDebugException(Exception ex, string info)
    {
      NamedLogger.CheckOutOfMemory(ex);
      if (!NamedLogger.ShouldLog(ex))
        return;
      NamedLogger.HasLoggedException = true;
      this.LogDebug(string.Format("ERROR {0}\r\n{1}", info, ex));
      if (this._forwardLogger == null)
        return;
      this._forwardLogger.LogDebugException(ex, info);
    }

    public void LogInfoException(Exception ex, string info)
    {
      NamedLogger.CheckOutOfMemory(ex);
      if (!NamedLogger.ShouldLog(ex))
        return;
      this.LogInfo(string.Format("ERROR\r\n{0}\r\n{1}", info, ex));
    }

    private void EnsureInitialized()
    {
      // The flag is set before the callback runs, so a callback that logs through this instance on
      // the same thread returns here instead of recursing.
      lock (this._syncRoot) {
        if (this._initialized)
          return;
        this._initialized = true;
        this._onFirstLog();
      }
    }
}
