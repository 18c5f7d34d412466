/*
 * Reports a timeout once 15 minutes pass without nonzero activity; callers call Update regularly
 * and read IsTimedOut.
 */
using System;

public class InactivityMonitor
{
    private DateTime _lastActivityTime;
    private DateTime _lastUpdateTime;
    private const int TimeoutMinutes = 15;
    private bool _isTimedOut;
    public bool IsTimedOut {
        get {
            return _isTimedOut;
        }
    }
    public InactivityMonitor() {
        _lastActivityTime = DateTime.UtcNow;
        _lastUpdateTime = DateTime.UtcNow;
    }
    public void Update(double activity) {
        // A timeout also needs the previous Update to be under 15 minutes old, so a long gap
        // between calls alone does not set it.
        if ((DateTime.UtcNow - _lastActivityTime >= TimeSpan.FromMinutes(TimeoutMinutes)) &&
            (DateTime.UtcNow - _lastUpdateTime < TimeSpan.FromMinutes(TimeoutMinutes))) {
            _isTimedOut = true;
        }
        _lastUpdateTime = DateTime.UtcNow;
        // Any value farther than 1e-8 from zero counts as activity.
        if (Math.Abs(activity - (0.0D)) > 1E-08) {
            _lastActivityTime = DateTime.UtcNow;
            _isTimedOut = false;
        }
    }
}
