/*
 * Arbitrates between PTZ command sources by a priority level and a token, both kept under one lock
 * together with the tick count of the last update. ShouldProcess decides from that state whether a
 * new command may run now. UpdatePriorityLevel records the command's level and token and raises
 * PriorityLevelChanged when either differs. Two dispatcher delays of 15 s and 5 s have callbacks
 * that feed back into UpdatePriorityLevel, dropping the level to Technical or clearing the token.
 */
using System;
using Gardalor.Config;

// ReSharper disable once CheckNamespace
internal class
    PtzPriorityController
    : IDisposable
{
    // This guarantees unification of parallel Ptz commands flow of different groups of ptz commands by priority

    public const int LongHoldMilliseconds = 15000;

    public const int ShortHoldMilliseconds = 5 * 1000;

    private readonly DispatcherDelay
        _priorityResetDelay;

    private readonly DispatcherDelay
        _tokenResetDelay;

    private readonly object
        _syncRoot
            = new object();

    private volatile PtzPriorityLevel
        _currentPriorityLevel;

    private Guid _currentPtzToken = EmptyToken;

    /// <summary>
    /// Starts at construction time, so the first hold checks in ShouldProcess compare against the
    /// moment the controller was created.
    /// </summary>
    private volatile int
        _lastUpdateTickCount  // last rising time TickCount
            = Environment.TickCount;

    public
        PtzPriorityController(
            IDispatcherTimerScheduler scheduler
        )
    {
        TimeSpan priorityResetInterval =
            TimeSpan.FromMilliseconds(
                LongHoldMilliseconds);
        _priorityResetDelay
            = new DispatcherDelay(
                scheduler,
                priorityResetInterval,
                ResetPriorityLevel);

        TimeSpan
            tokenResetInterval =
                TimeSpan.FromMilliseconds(
                    ShortHoldMilliseconds);
        _tokenResetDelay =
            new DispatcherDelay(
                scheduler,
                tokenResetInterval,
                ResetToken);
    }

    public PtzPriorityLevel CurrentPtzPriorityLevel
    {
        get
        {
            lock (_syncRoot)
                return _currentPriorityLevel;
        }
    }

    public Guid
        CurrentPtzToken
    {
        get
        {
            lock (_syncRoot)
                return _currentPtzToken;
        }
    }

    /// <summary>
    /// This method is supposed to be called to schedule the command to delay priorities conflict
    /// </summary>
    /// <returns>
    /// true - if execute immediately
    /// false - otherwise
    /// </returns>
    public bool ShouldProcess(
            PtzPriorityLevel newPtzPriority,
            Guid newPtzToken)
    {
        bool
            isLongHoldOver;
        bool
            isCurrentPriorityHigher;
        bool isNewPriorityHigher;
        bool
            isShortHoldOver;
        bool isTokenConflict;

        // Only the flags are computed under the lock, and the decision below works on that
        // snapshot.
        lock (_syncRoot)
        {
            isLongHoldOver
                = DateTimeExtensions2.IsTickTimeOver(
                    _lastUpdateTickCount,
                    LongHoldMilliseconds);

            isCurrentPriorityHigher = _currentPriorityLevel > newPtzPriority;
            isNewPriorityHigher = _currentPriorityLevel < newPtzPriority;
            isShortHoldOver =
                DateTimeExtensions2.IsTickTimeOver
                    (_lastUpdateTickCount,
                        ShortHoldMilliseconds);
            isTokenConflict =
                !Equals(_currentPtzToken,
                    newPtzToken)
                && _currentPtzToken
                    != EmptyToken;
        }

        // A higher new level wins even when its token differs from the current one.
        if (isNewPriorityHigher) // newPriority is higher
            return true;

        // For example, a lower-level command arriving within 15000 ms of the last update is held
        // back. Once that hold is over, it still goes through the token check below.
        if (isCurrentPriorityHigher && !isLongHoldOver)
            return false;
        // A different token blocks only while a non-empty token is held and the 5000 ms hold has
        // not passed. An equal level with the same token always passes, and once ResetToken has
        // cleared the token nothing is blocked here.
        if (isTokenConflict && !isShortHoldOver)
            return false;

        return true;
    }

    public void UpdatePriorityLevel(
        PtzPriorityLevel newPtzPriority,
        Guid newPtzToken)
    {
        bool isPriorityAltered;
        bool isTokenAltered;

        lock (_syncRoot)
        {
            isPriorityAltered
                = newPtzPriority
                    != _currentPriorityLevel;

            isTokenAltered
                = !Equals(newPtzToken,
                    _currentPtzToken);


            // The tick is refreshed even when nothing changed, so repeating the same level and
            // token extends both holds.
            _lastUpdateTickCount = Environment.TickCount;

            _currentPriorityLevel = newPtzPriority;

            _currentPtzToken = newPtzToken;
        }

        if (!isPriorityAltered
            && !isTokenAltered)
            return;

        // Raised after the lock is released, and only when the level or the token actually
        // changed.
        PriorityLevelChanged?.Invoke(
            this, EventArgs.Empty);
    }

    public void Dispose()
    {
        _priorityResetDelay.Dispose();
        _tokenResetDelay.Dispose();
        // Clearing the public delegate field drops all subscribers.
        PriorityLevelChanged = null;
    }

    public void RestartTimers()
    {
        _priorityResetDelay.Restart();
        _tokenResetDelay.Restart();
    }

    public EventHandler
        PriorityLevelChanged;

    private void ResetPriorityLevel()
    {
        // Keeps the current token, and the update also refreshes the last-update tick.
        UpdatePriorityLevel(
            PtzPriorityLevel.Technical,
            _currentPtzToken);
    }

    private void ResetToken()
    {
        UpdatePriorityLevel(
            _currentPriorityLevel,
            EmptyToken);
    }


    public static readonly
        Guid
        EmptyToken
            = Guid.Empty;

    public const PtzPriorityLevel
        TechnicalPriorityLevel
            = PtzPriorityLevel.Technical;
}
