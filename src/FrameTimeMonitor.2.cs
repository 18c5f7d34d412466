/*
 * Detects slow frame analysis. Each call records the time in a FrameTimeWindow built with 50 and
 * the base HighFrameAnalysisIntervalThresholdMs, and reports true when the average interval
 * exceeds that threshold.
 */
using System;

public class FrameTimeMonitor : FrameIntervalCheck
{
    private readonly FrameTimeWindow _frameAnalysedRateCounter;

    public FrameTimeMonitor(double frameAnalysedDurationMs) : base(frameAnalysedDurationMs)
    {
        _frameAnalysedRateCounter = new FrameTimeWindow(50, HighFrameAnalysisIntervalThresholdMs);
    }

    public override bool IsFrameIntervalExceeded(DateTime currentTime)
    {
        try
        {
            _frameAnalysedRateCounter.Add(currentTime);

            var averageLastFramesAnalysedDuration = _frameAnalysedRateCounter.GetAverageIntervalMs();

            if (averageLastFramesAnalysedDuration > HighFrameAnalysisIntervalThresholdMs)
                return true;

            // The oldest entry is dropped only while within the limit.
            _frameAnalysedRateCounter.RemoveOldest();

            return false;
        }
        catch (Exception e)
        {
            // On any failure the window is reset and no excess is reported.
            _frameAnalysedRateCounter.Reset();
            
            ErrorLogger.LogError(e, "Ошибка обработки времени кадра");

            return false;
        }
    }
}

