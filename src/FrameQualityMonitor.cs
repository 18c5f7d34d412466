using System;
using Gardalor.Log4net.Helpers;

/// <summary>
/// Класс для оценки степени фокусировки.
/// </summary>
public class FrameQualityMonitor : IDisposable
{
    public readonly Guid InstanceId = Guid.NewGuid();

    private DateTime _lastPulseTime = DateTime.MinValue;
    /// <summary>
    /// 500 ms between pulses.
    /// </summary>
    private readonly TimeSpan _pulseInterval = new TimeSpan(0, 0, 0, 0, 500);

    private DateTime _lastAlertTime = DateTime.MinValue;
    /// <summary>
    /// 5 s minimum between quality alerts.
    /// </summary>
    private readonly TimeSpan _alertInterval = new TimeSpan(0, 0, 0, 5, 0);

    private double _qualityMeasure;

    /// <summary>
    /// Флаг - подписался ли плагин на прохождение декодированных кадров от потока.
    /// </summary>
    public bool IsSubscribed;

    /// <summary>
    /// Срабатывание этого флага говорит о успешности последней попытки декодирования кадра.
    /// </summary>
    private bool _lastDecodeSucceeded;

    private IFrameDecodeNotifier _frameNotifier;

    /// <summary>
    /// Возвращает целое число пригодное для сравнения чувствительности фокусировки.
    /// </summary>
    public int QualityValue
    {
        // Truncates toward zero, so 3.9 reads as 3.
        get { return (int)_qualityMeasure; }
    }

    /// <summary>
    /// Прикрепляет объект к какому-либо в переменной источнику видеопотока.
    /// </summary>
    public void Attach(IFrameDecodeNotifier notifier)
    {
        // Only the first notifier is subscribed; later calls are ignored while IsSubscribed is
        // true.
        if (!IsSubscribed)
        {
            notifier.FrameDecoded +=
                new Action<Gardalor.DecodingSystem.DecodedFrameStatus, IReferencedFrame>(OnFrameDecoded);
            IsSubscribed = true;
            _frameNotifier = notifier;
        }
    }

    private void OnFrameDecoded(Gardalor.DecodingSystem.DecodedFrameStatus status,
        IReferencedFrame frame)
    {
        try
        {
            if (status == Gardalor.DecodingSystem.DecodedFrameStatus.SuccesDecoded)
            {
                var c = frame as IAudioStream;

                // The measure keeps its last value when a later decode fails; only
                // _lastDecodeSucceeded records the failure.
                _qualityMeasure = SoundLevelDetector.MeanAbsoluteDeviation(c);

                _lastDecodeSucceeded = true;
            }
            else
            {
                _lastDecodeSucceeded = false;
            }
        }
        catch (Exception x)
        {
            // Exceptions are logged and swallowed so that one frame never breaks the notifier's
            // event dispatch.
            ExceptionLogger.LogException(x, string.Empty);
        }
    }

    /// <summary>
    /// Возвращает флаг - можно ли проанализировать степень фокусировки. Флаг обновляется с интервалом в 500 милисекунд.  
    /// </summary>
    public bool TryEmitPulse()
    {
        if (!_lastDecodeSucceeded)
            return false;

        DateTime now = DateTime.Now;

        // _lastPulseTime starts at MinValue, so the first successful call after a decode always
        // returns true.
        if (now - _lastPulseTime > _pulseInterval)
        {
            _lastPulseTime = now;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Возвращает флаг - размечтаем ли предиктить. Флаг обновляется с интервалом в 5 секунд.  
    /// </summary>
    public bool ShouldAlertQuality(double threshold)
    {
        if (!_lastDecodeSucceeded)
            return false;

        var now = DateTime.Now;

        // The alert time moves only when an alert fires, so a value below the threshold does not
        // delay the next check.
        if (now - _lastAlertTime > _alertInterval)
            if (QualityValue >= threshold)
            {
                _lastAlertTime = now;
                return true;
            }

        return false;
    }

    #region IDisposable

    /// <summary>
    /// Disposes the notifier itself without unsubscribing from it.
    /// </summary>
    public void Dispose()
    {
        if (_frameNotifier != null)
        {
            _frameNotifier.Dispose();
        }
    }

    #endregion
}
