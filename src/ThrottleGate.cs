/*
 * Lets calls through at a limited rate. TryPass accepts a time when no earlier pass is recorded or
 * IsTimeOver accepts it against an interval of 1000/frequency ms. Primary calls are measured from
 * the last primary pass, others from the last pass of any kind, and each accepted call updates the
 * shared last time.
 */
using System;

public class ThrottleGate
{
    #region Константы
    public const double LowFrequency = 1.5;
    public const double HighFrequency = 3.5;

    protected const double MillisecondsPerSecond = 1000.0;

    #endregion // Константы

    #region Поля
    protected readonly double _frequency;
    protected readonly double _intervalMsec;

    protected DateTime? _lastPrimaryTime;
    protected DateTime? _lastTime;

    #endregion // Поля

    public ThrottleGate() : this(DefaultFrequency)
    {
    }

    public ThrottleGate(double frequency)
    {
        _frequency = frequency;
        // At 3.5 Hz the interval is about 285.7 ms; at 1.5 Hz about 666.7 ms.
        _intervalMsec = MillisecondsPerSecond / _frequency;
    }

    #region Свойства
    public static double DefaultFrequency
    {
        get
        {
            if (EnvironmentHelper.IsGuardEnabled())
                return LowFrequency;

           return HighFrequency;
        }
    }
    #endregion // Свойства

    public bool TryPass(DateTime time, bool isPrimary = false)
    {
        DateTime? c = isPrimary ? _lastPrimaryTime : _lastTime;

        if (!c.HasValue || DateTimeExtensions2.IsTimeOver(time, c.Value, _intervalMsec, true))
        {
            _lastTime = time;

            if (isPrimary)
            {
                _lastPrimaryTime = time;
            }

            return true;
        }

        return false;
    }
}
