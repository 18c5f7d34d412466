/*
 * Flags a run of at least 15 minutes in which RecordActivity kept being called only with zero
 * length. The flag clears on the next call with a nonzero length.
 */
using Gardalor.Domain;

using System;

public class InactivityMonitor
{
    private DateTime _firstRootAdd;
    private DateTime _lastRootAdd;

    private const int _timeoutMinutes = 15;

    private bool _isTimeout;

    public bool ResumedFromIdle
    {
        get { return _isTimeout; }
    }

    public InactivityMonitor()
    {
        _firstRootAdd = DateTime.Now;
        _lastRootAdd = DateTime.Now;
    }

    public void RecordActivity(double length)
    {
        // Two tests: at least 15 minutes since the last nonzero call (or construction), and under
        // 15 minutes since the previous call. Example: zero-length calls every minute from 10:00
        // set the flag at 10:15. A 20-minute gap before that call leaves it unset.
        if (DateTime.Now - _firstRootAdd >= TimeSpan.FromMinutes(_timeoutMinutes) && DateTime.Now - _lastRootAdd < TimeSpan.FromMinutes(_timeoutMinutes))
        {
            _isTimeout = true;
        }

        _lastRootAdd = DateTime.Now;

        if (Math.Abs(length - 0) > 1e-8)
        {
            _firstRootAdd = DateTime.Now;
            _isTimeout = false;
        }
    }
}
