/*
 * Computes a delay that grows linearly from the first GetNextDelay call, which fixes the start
 * time, up to the full interval once the cool-down has elapsed.
 */
using System;

internal class AdaptiveBackoff
{
    private readonly int _intervalMsec;
    private readonly int _coolDownIntervalMsec;
    private DateTime? _lastExactInterval;

    public AdaptiveBackoff(int intervalMsec, int coolDownIntervalMsec)
    {
        _intervalMsec = intervalMsec;
        _coolDownIntervalMsec = coolDownIntervalMsec;
    }

    public int GetNextDelay()
    {
        var now = DateTime.UtcNow;
        if (_lastExactInterval == null || _lastExactInterval > now)
        {
            _lastExactInterval = now;
        }
        
        var psMsec = (now - _lastExactInterval.Value).TotalMilliseconds;
        return GetIntervalToConsiderCoolDown(psMsec);
    }

    private int GetIntervalToConsiderCoolDown(double psMsec)
    {
        var timeoutToReturn = _intervalMsec;
        if (psMsec < _coolDownIntervalMsec)
        { //подействовал cool-down
            // The factor equals elapsed divided by cool-down. With interval 1000, cool-down 10000
            // and 2500 ms elapsed: 1 - 7500/10000 = 0.25, giving 250. At 0 ms it gives 0, which is
            // clamped to 1.
            var newTimeout = 1 - (_coolDownIntervalMsec - psMsec) / _coolDownIntervalMsec;
            timeoutToReturn = (int) (_intervalMsec*newTimeout);
        }

        if (timeoutToReturn < 1)
            timeoutToReturn = 1;
        return timeoutToReturn;
    }       
}
