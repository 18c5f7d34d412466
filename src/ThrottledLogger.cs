/*
 * Rate-limits log output per caller-chosen key. Each key has a state holding the tick of its last
 * write, the number of calls suppressed since then and a pending-delay flag, kept in one
 * concurrent dictionary shared by all log methods. Every public log method asks ShouldLog, which
 * either lets the message through and resets the count or records a suppression. The written text
 * carries that count, and any exception during logging is swallowed, so callers never see one.
 */
using System;
using System.Collections.Concurrent;

using Gardalor;

public class ThrottledLogger
{
    /// <summary>
    /// Static with a fixed seed, so every instance draws its jitter from the same repeatable
    /// sequence.
    /// </summary>
    private static readonly Random JitterRandom = new Random(187);

    private readonly ConcurrentDictionary<string, ThrottleState> _states =
        new ConcurrentDictionary<string, ThrottleState>();

    private readonly bool _delayFirstMessage;
    private readonly int _intervalMs;
    private readonly IMcLogger _logger;

    public ThrottledLogger(string loggerName, int intervalMs, bool delayFirstMessage = false)
    {
        _logger = LogHost.GetLogger2(loggerName);
        // Adds between 0 and intervalMs/10 − 1 ms of jitter; 1000 gives 1000–1099, and a value
        // under 10 gives no jitter because Next(0, 0) returns 0.
        _intervalMs = intervalMs + JitterRandom.Next(0, intervalMs / 10);
        _delayFirstMessage = delayFirstMessage;
    }

    public void LogInfoThrottled(string key, string message, bool force = false)
    {
        try
        {
            if (!ShouldLog(key, force, out var suppressedCount)) return;
            // Key, a tab, the message, then the count of skipped calls in parentheses, for example
            // "cam1\tno signal (4)".
            var text = $"{key}\t{message} ({suppressedCount})";
            _logger.LogInfo(text);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Shares the gate and text format with the other log methods; only the final logger call
    /// differs, passed in as logAction.
    /// </summary>
    private void LogExceptionWithAction(string key, Exception exception,
        string message,
        bool force, Action<Exception, string> logAction)
    {
        try
        {
            if (!ShouldLog(key, force, out var suppressedCount)) return;
            var text = $"{key}\t{message} ({suppressedCount})";
            logAction(exception, text);
        }
        catch
        {
        }
    }

    public void LogExceptionThrottled(string key, Exception exception, string message,
            bool force = false)
    {
        LogExceptionWithAction(key, exception, message, force,
            _logger.LogException);
    }

    public void LogDebugExceptionThrottled(string key, Exception exception, string message,
        bool force = false)
    {
        LogExceptionWithAction(key, exception, message, force,
            _logger.LogDebugException);
    }

    public void LogDebugThrottled(string key, string message, bool force = false)
    {
        try
        {
            if (!ShouldLog(key, force, out var suppressedCount)) return;
            var text = $"{key}\t{message} ({suppressedCount})";
            _logger.LogDebug(text);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Forgets every key, so the next call for a key starts from a fresh state, including a delayed
    /// first message.
    /// </summary>
    public void ClearThrottleStates()
    {
        _states.Clear();
    }

    private bool ShouldLog(string key, bool force, out int suppressedCount)
    {
        var state = GetOrAddState(key);
        // Read before the reset below, so the message reports the suppressions that came before
        // it.
        suppressedCount = state.suppressedCount;

        // Set only for keys created while delayFirstMessage is true; the first interval is then
        // measured from this call instead of tick 0, and the flag is cleared so this runs only
        // once.
        if (state.delayPending == 1)
        {
            System.Threading.Interlocked.Exchange(ref state.lastTickCount, Environment.TickCount);
            System.Threading.Interlocked.Exchange(ref state.delayPending, 0);
        }

        var isTimeOver = DateTimeExtensions2.IsTickTimeOver(state.lastTickCount, _intervalMs);

        // force skips the interval check but still restarts the interval and clears the count.
        if (force || isTimeOver)
        {
            System.Threading.Interlocked.Exchange(ref state.lastTickCount, Environment.TickCount);
            System.Threading.Interlocked.Exchange(ref state.suppressedCount, 0);
            return true;
        }

        System.Threading.Interlocked.Increment(ref state.suppressedCount);
        return false;
    }

    private ThrottleState GetOrAddState(string key)
    {
        if (!_states.TryGetValue(key, out var state))
        {
            // A new key starts at tick 0 with no suppressions and a delay flag of 1 only when the
            // first message is to be delayed.
            var delayPending = Convert.ToInt32(_delayFirstMessage);
            state = new ThrottleState(0, 0, delayPending);
            _states.TryAdd(key, state);
        }

        return state;
    }

    #region Private Classes
    /// <summary>
    /// Its fields are public so that Interlocked can update them by reference.
    /// </summary>
    class ThrottleState
    {
        public ThrottleState(int lastTickCount, int suppressedCount, int delayPending)
        {
            this.lastTickCount = lastTickCount;
            this.suppressedCount = suppressedCount;
            this.delayPending = delayPending;
        }
        #region Public Fields
        /// <summary>
        /// Время (TickCount) последней записи в лог
        /// </summary>
        public int lastTickCount;
        /// <summary>
        /// Счетчик числа пропусков
        /// </summary>
        public int suppressedCount;

        /// <summary>
        /// дополнительный флажок для востановления из ошибки внутри счетчика для сдвигания фаз периодического лога
        /// </summary>
        public int delayPending;
        #endregion
    }
    #endregion
}
