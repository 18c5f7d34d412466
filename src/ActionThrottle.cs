/*
 * Decides, per string identifier, whether an action may run now. It keeps the last recorded
 * Environment.TickCount for each identifier in a concurrent dictionary and leaves the expiry test
 * to DateTimeExtensions2.ResetTickIfExpired.
 */
using System;
using System.Collections.Concurrent;

internal class ActionThrottle
{
    private readonly ConcurrentDictionary<string, int> 
        _actionIdentifierToLastLogTimeMcDictionary;

    public ActionThrottle()
    {
        _actionIdentifierToLastLogTimeMcDictionary = new 
            ConcurrentDictionary<string, int>();
    }

    public bool IsActionAllowed(string actionIdentifier, TimeSpan timeout)
    {
        // A call for an identifier not seen before stores the current tick and is always allowed.
        if (!_actionIdentifierToLastLogTimeMcDictionary.
            ContainsKey(actionIdentifier))
        {
            _actionIdentifierToLastLogTimeMcDictionary.
                TryAdd(actionIdentifier, Environment.TickCount);
            return true;
        }

        var timeoutMs = timeout.TotalMilliseconds;
        var lastLogTime = 
            _actionIdentifierToLastLogTimeMcDictionary[actionIdentifier];
        // The stored tick is passed by ref, and whatever value the helper leaves in it is written
        // back below. The helper's boolean result is the answer.
        var result = DateTimeExtensions2.ResetTickIfExpired(ref lastLogTime, timeoutMs);
        _actionIdentifierToLastLogTimeMcDictionary[actionIdentifier] = 
            lastLogTime;
        return result;
    }
}
