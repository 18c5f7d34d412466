/*
 * Estimates a camera's frame rate from frame timestamps and flags when the rate shifts or the
 * stream stalls. Each RegisterFrameTime call counts the frame and passes it to _AnalyzeFrame,
 * which recalculates Fps over the window that starts at _fpsCheckStamp. Once FpsAnalysisPeriod
 * frames are seen, the average gap is fixed in _delta and each new gap is compared with it.
 * FpsAnalysisPeriod consecutive off-rate gaps in one direction, or one very long gap, mark the
 * measurement complete and restart the window at that frame through _SetNewFps.
 */
using System;

class FpsMonitor
{
    private bool _isMeasurementComplete;
    private bool _isStalled;

    public double Fps { get; private set; }

    /// <summary>
    /// True only after a full analysis period of frames, with a positive rate and the last gap not
    /// in flux.
    /// </summary>
    public bool IsFpsValid { get { return Fps > 0 && !_inFluxState && _FpsAnalysisPeriodPassed; } }

    public bool IsStalled
	{
		get { return _isStalled; }
		private set { _isStalled = value; }
	}

	public bool IsMeasurementComplete
	{
		get { return _isMeasurementComplete; }
		private set { _isMeasurementComplete = value; }
	}

	public int FpsAnalysisPeriod { get; set; } = 100;

    private bool _FpsAnalysisPeriodPassed
    {
        get { return _sameFpsFramesCount >= FpsAnalysisPeriod; }
    }

    private bool _inFluxState;
    private int _sameFpsFramesCount;
    private int _fluxFpsFramesCount;
    private DateTime _fpsCheckStamp;
    private DateTime? _fpsCheckStamp2;
    private TimeSpan? _delta;
    private const int _NormalAbsoluteModuleDiffMillis = 1000; //ms
    private const int _NormalDiffInPercentage = 33;
    private const int _critFramestForFlux = 3;
    private FpsShift _fpsFluxShift;
    private const int _newFrameTimestamp = 1000;

    internal enum FpsShift
    {
        Upward = 0,
        Downward = 1
    }

    public void RegisterFrameTime(DateTime currentCameraTime)
    {
        if (_sameFpsFramesCount == 0)
        {
            _fpsCheckStamp = currentCameraTime;
        }

        // Both flags are cleared on every frame, so a true value lasts only until the next call
        // and must be read right after the call that set it.
        IsMeasurementComplete = false;
        IsStalled = false;

        _sameFpsFramesCount++;

        // _fpsCheckStamp2 keeps the last accepted frame time; when analysis returns false,
        // _SetNewFps has already set it to this frame.
        if (_AnalyzeFrame(currentCameraTime))
        {
            _fpsCheckStamp2 = currentCameraTime;
        }
    }

     public void UpdateFps()
    {
        if (!_fpsCheckStamp2.HasValue)
        {
            Fps = 0;
            return;
        }

        // An equal stamp means only one frame is in the window; returning 1 also avoids dividing
        // by zero milliseconds.
        if (_fpsCheckStamp2.Value == _fpsCheckStamp)
        {
            Fps = 1;
            return;
        }

        var time = _fpsCheckStamp2.Value;
        Fps = _CalculateFpsFromPeriod(time);

    }

    private bool _AnalyzeFrame(DateTime newFrameTimestamp)
    {

        if (!_fpsCheckStamp2.HasValue)
        {
            return true;
        }

        Fps = _CalculateFpsFromPeriod(newFrameTimestamp);

        if (!_FpsAnalysisPeriodPassed)
        {
            return true;
        }

        if (!_delta.HasValue)
        {
            // Average gap over the window: 100 frames 40 ms apart span 3960 ms, giving 3960 / 99 =
            // 40 ms.
            double modulateTimespan = (newFrameTimestamp - _fpsCheckStamp).TotalMilliseconds/(_sameFpsFramesCount - 1);
            _delta = TimeSpan.FromMilliseconds(modulateTimespan);
            return true;
        }

        var currentTimespan = newFrameTimestamp - _fpsCheckStamp2.Value;

        if (_IsFpsFluxStarted(_delta.Value, currentTimespan))
        {
            _inFluxState = true;
            _fluxFpsFramesCount = _GetFluxCounter(_delta.Value, currentTimespan, _fluxFpsFramesCount);
            bool isSharppDiff = IsSharpModuleDiff(_delta.Value, currentTimespan);
            bool enoughFluxFramestReceived = _fluxFpsFramesCount >= FpsAnalysisPeriod;
            if (enoughFluxFramestReceived || isSharppDiff)
            {
                IsStalled = isSharppDiff;
                IsMeasurementComplete = true;
                _SetNewFps(newFrameTimestamp); //once flux state is gone, catch a new fps from newFrameTimestamp
                return false;
            }
           
        }
        else
        {
            _inFluxState = false;
            _fluxFpsFramesCount = 0;
        }

        return true; // fps is updated
    }

    private double _CalculateFpsFromPeriod(DateTime time)
    {
        double msPassed = (time - _fpsCheckStamp).TotalMilliseconds;
        // The frame count minus one is the number of intervals: 26 frames over 1000 ms give 25
        // fps.
        return 1000d / msPassed * (_sameFpsFramesCount -1) ;
    }

    private void _SetNewFps(DateTime fpsCheckStamp)
    {
        _fpsCheckStamp = fpsCheckStamp;
        _sameFpsFramesCount = 1;
        _fluxFpsFramesCount = 0;
        _fpsCheckStamp2 = fpsCheckStamp;
        _delta = null;
        _inFluxState = false;
        Fps = 0;
    }

    private static bool _IsFpsFluxStarted(TimeSpan delta, TimeSpan currentTimespan)
    {
        int sec = 1000;
        // With _delta at 40 ms, a 60 ms gap (20 ms, 50% off) counts as flux, while a 50 ms gap
        // (25% off) does not.
        double absolute = Math.Abs(currentTimespan.TotalMilliseconds - delta.TotalMilliseconds);
        double diffInPercentage = absolute / delta.TotalMilliseconds * 100;

        if (absolute > sec || diffInPercentage > _NormalDiffInPercentage)
        {
            return true;
        }

        return false;
    }

    private static bool IsSharpModuleDiff(TimeSpan delta, TimeSpan currentTimespan)
    {
        double cur = currentTimespan.TotalMilliseconds;
        double actual = delta.TotalMilliseconds;
        if (cur < actual)
        {
            return false;
        }
        double absolute = cur - actual;
        // A gap is sharp only when it exceeds _delta by more than three times _delta and by more
        // than 1000 ms; with _delta at 40 ms, an 1100 ms gap qualifies and a 900 ms gap does not.
        return absolute > actual * 3 && absolute > _NormalAbsoluteModuleDiffMillis;
    }


    private int _GetFluxCounter(TimeSpan delta, TimeSpan currentTimespan, int _fluxFpsFramesC)
    {
        // Upward means the gap grew beyond _delta, so frames arrive more slowly. The counter grows
        // while the direction repeats and restarts at 1 when it flips, and the field keeps the
        // last direction between calls.
        var shift = delta.TotalMilliseconds - currentTimespan.TotalMilliseconds < 0 ? FpsShift.Upward : FpsShift.Downward;

        if (shift == _fpsFluxShift)
        {
            _fluxFpsFramesC++;
        }
        else
        {
            _fluxFpsFramesC = 1;
        }

        _fpsFluxShift = shift;

        return _fluxFpsFramesC;
    }
}
