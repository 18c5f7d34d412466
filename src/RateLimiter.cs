/*
 * Limits accepted events to one per interval, with the interval derived from a rate in hertz.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public class RateLimiter
{

    protected System.DateTime? lastAcceptedTime;

    /// <summary>
    /// These defaults agree, 10 Hz and 100 ms. A constructor call with a rate within 0.01 of 10
    /// skips the recomputation and keeps them.
    /// </summary>
    protected double eventsPerSecond = 10;

    protected System.TimeSpan interval = TimeSpan.FromMilliseconds(100);


    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="rate">Частота, Гц</param>
    public RateLimiter(double rate)
    {
        SetRate(rate);
    }


    /// <summary>
    /// Установить частоту
    /// </summary>
    /// <param name="rate">Частота, Гц</param>
    public void SetRate(double rate)
    {
        // For any other rate, the interval is 1000 / rate ms. A rate of 4 gives 250 ms. A rate of
        // 0 or below is raised to 0.1, which gives 10000 ms.
        if (Math.Abs(this.eventsPerSecond - rate) > 0.01)
        {
            eventsPerSecond = rate;

            try
            {
                if (eventsPerSecond < 0.1) //минимальная частота 0,1Гц
                {
                    eventsPerSecond = 0.1;
                }

                interval = TimeSpan.FromMilliseconds(TimeSpan.FromMilliseconds(1000).TotalMilliseconds / eventsPerSecond);
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "");
            }
        }
    }


    /// <summary>
    /// Период времени в мс, в течении которого сообщение не
    /// будет отправляться.
    /// </summary>
    public double IntervalMilliseconds
    {
        get
        {
            return interval.TotalMilliseconds;
        }
    }


    public virtual bool TryAccept(System.DateTime time)
    {
        // The first event, or one at least an interval after the last accepted one, is accepted. A
        // time earlier than the last accepted time is also accepted, and it becomes the new
        // reference.
        if ((lastAcceptedTime == null) || ((time - lastAcceptedTime.Value) >= interval) || (lastAcceptedTime.Value > time))
        {
            lastAcceptedTime = time;
            return true;
        }

        return false;
    }


    /// <summary>
    /// Sets the reference time whatever the interval, so the next TryAccept counts from here.
    /// </summary>
    public bool ForceAccept(System.DateTime time)
    {
        lastAcceptedTime = time;
        return true;
    }


    /// <summary>
    /// After this call, the next TryAccept is accepted.
    /// </summary>
    public void Reset()
    {
        lastAcceptedTime = null;
    }
}
