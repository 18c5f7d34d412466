/*
 * Watches a decoder's frame status events and keeps the sound level of the latest successfully
 * decoded frame. It also rations how often callers may act on that level. Attach must run first,
 * because only the event handler sets the decoded flag. Until then, both throttled checks return
 * false.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public class FrameMonitor : IDisposable
{
    public readonly Guid InstanceId = Guid.NewGuid();

    /// <summary>
    /// The MinValue start lets the first check after decoding pass at once.
    /// </summary>
    private DateTime lastUpdateTime = DateTime.MinValue;

    private readonly TimeSpan updateInterval = new TimeSpan(0, 0, 0, 0, 500);

    private DateTime lastAlertTime = DateTime.MinValue;

    private readonly TimeSpan alertInterval = new TimeSpan(0, 0, 0, 5, 0);

    public bool IsSubscribed;

    /// <summary>
    /// Уровень
    /// </summary>
    private double level;

    public int CurrentLevel
    {
        // The cast truncates toward zero, so 12.9 reads as 12.
        get { return (int)level; }
    }

    /// <summary>
    /// Кадр по звуку успешно декодирован
    /// </summary>
    private bool isFrameDecoded;

    private IDecodedFrameNotifier notifier;

    /// <summary>
    /// Calls after the first are ignored, so a second source is never subscribed.
    /// </summary>
    public void Attach(IDecodedFrameNotifier source)
    {
        if (!IsSubscribed)
        {
            source.FrameStatusChanged += OnFrameStatusChanged;
            IsSubscribed = true;
            notifier = source;
        }
    }

    /// <summary>
    /// Поиск текущего уровня
    /// </summary>
    /// <param name="aStatus">Статус декодирования</param>
    /// <param name="aFrame">Декодированный кадр</param>
    private void OnFrameStatusChanged(Gardalor.DecodingSystem.DecodedFrameStatus aStatus, IFrameMetadata aFrame)
    {
        try
        {
            if (aStatus == Gardalor.DecodingSystem.DecodedFrameStatus.SuccesDecoded)
            {
                // If the frame is not an IAudioBuffer, args is null and ComputeLevel throws. The
                // catch logs the error, and level and the decoded flag keep their previous values.
                IAudioBuffer args = aFrame as IAudioBuffer;
                level = SoundDetector2.ComputeLevel(args);
                isFrameDecoded = true;
            }
            else
            {
                isFrameDecoded = false;
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, string.Empty);
        }
    }

    /// <summary>
    /// Вызывать раз в 500 мс
    /// </summary>
    public bool ShouldEmitUpdate()
    {
        if (!isFrameDecoded)
        {
            return false;
        }
        var dt = DateTime.Now;
        // The test is strictly greater, so exactly 500 ms since the last true still gives false.
        if (dt - lastUpdateTime > updateInterval)
        {
            lastUpdateTime = dt;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Проверка , если уровень больше заданного, то возвращается true
    /// </summary>
    public bool ShouldEmitAlert(double threshold)
    {
        if (!isFrameDecoded)
        {
            return false;
        }

        var dt = DateTime.Now;
        // This compares the truncated level, so level 999.7 against threshold 999.5 gives 999 <
        // 999.5 and returns false.
        if (dt - lastAlertTime > alertInterval && CurrentLevel >= threshold)
        {
            lastAlertTime = dt;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Disposes the source given to Attach, if any. IsSubscribed is left unchanged.
    /// </summary>
    public void Dispose()
    {
        if (notifier != null)
        {
            notifier.Dispose();
        }
    }
}
