using System;

/// <summary>
/// The class allows to define the number of frames played per second the source video stream.
/// </summary>
internal class FrameRateMonitor
{
	private const int Dispersion = 3;

	/// <summary>
	/// Maximum time deviation value for FPS change from synchronous to asynchronous.
	/// </summary>
	private const int MaxSyncTimeDeviationMs = 1000;

	/// <summary>
	/// Maximum time deviation value for FPS change from asynchronous to synchronous.
	/// </summary>
	private const int MaxAsyncTimeDeviationMs = 1000;

	/// <summary>
	/// Maximum time deviation value for FPS change from monotonic to sparse.
	/// </summary>
	private const int MaxSparseTimeDeviationPercent = 33;

	private bool _timeScopeFound;
	private int _frameCount;
	private int _uncertaintyCount;
	private DateTime _firstFrameDate;
	private DateTime? _lastFrameDate;
	private TimeSpan? _averageFrameInterval;
	private FpsShift _currentFpsShift;
	private int _frameCountNeedForCalculateFps = 100;

	/// <summary>
	/// Gets a value indicating whether FPS calculation was successful (True), otherwise (False).
	/// </summary>
	public bool IsFpsReady => Fps > 0 && !_timeScopeFound && EnoughFrameCalculateFps;

	/// <summary>
	/// Gets a value indicating whether the stream is sparse (True), otherwise (False).
	/// </summary>
	public bool SparseStream { get; private set; }

	/// <summary>
	/// Gets a value indicating whether the frame interval jumped (True), otherwise (False).
	/// </summary>
	public bool IsFpsJump { get; private set; }

	/// <summary>
	/// Gets the value frames played per second.
	/// </summary>
	public double Fps { get; private set; }

	/// <summary>
	/// Sets the number of frames need to accurately calculate the current FPS value.
	/// </summary>
	public int MinSampleCount
	{
		get => _frameCountNeedForCalculateFps;
		set => _frameCountNeedForCalculateFps = value;
	}

	private bool EnoughFrameCalculateFps => _frameCount >= _frameCountNeedForCalculateFps;

	/// <summary>
	/// Registers the capture time of the next frame.
	/// </summary>
	public void RecordFrame(DateTime frameTime)
	{
		if (_frameCount == 0)
		{
			_firstFrameDate = frameTime;
		}

		// These flags describe only the most recent frame.
		SparseStream = false;
		IsFpsJump = false;
		_frameCount++;

		if (SetLastFrameCaptureTime(frameTime))
		{
			_lastFrameDate = frameTime;
		}
	}

	/// <summary>
	/// Calculates the FPS value.
	/// </summary>
	public void RecalculateFps()
	{
		if (_lastFrameDate == null)
		{
			Fps = 0;
		}
		else
		{
			// A single timestamp would divide by zero in CalculateFps, so 1 fps is reported
			// instead.
			if (_lastFrameDate.Value == _firstFrameDate)
			{
				Fps = 1;
			}
			else
			{
				var currentTime = _lastFrameDate.Value;
				Fps = CalculateFps(currentTime);
			}
		}
	}

	private bool SetLastFrameCaptureTime(DateTime currentTime)
	{
		if (_lastFrameDate == null)
		{
			return true;
		}

		// Fps is refreshed on every frame, even before enough samples exist.
		Fps = CalculateFps(currentTime);

		if (!EnoughFrameCalculateFps)
		{
			return true;
		}

		if (_averageFrameInterval == null)
		{
			// Average gap over the first full sample, e.g. first frame at 0 ms and frame 100 at
			// 4950 ms gives 4950 / 99 = 50 ms. It is fixed until the next reset.
			var interval = (currentTime - _firstFrameDate).TotalMilliseconds / (_frameCount - 1);
			_averageFrameInterval = TimeSpan.FromMilliseconds(interval);

			return true;
		}

		var difference = currentTime - _lastFrameDate.Value;

		// A gap counts as off when it differs from the average by more than 1000 ms or by more
		// than 33 %, e.g. average 40 ms and gap 60 ms is 50 % off.
		if (IsOutRange(_averageFrameInterval.Value, difference))
		{
			_timeScopeFound = true;
			_uncertaintyCount = GetNextFrameShiftCount(_averageFrameInterval.Value, difference,
				_uncertaintyCount);

			var sparse = TimeToSparse(_averageFrameInterval.Value, difference);

			// A scope is reset either by one sparse gap or by MinSampleCount consecutive off gaps
			// in the same direction.
			if (sparse || _uncertaintyCount >= _frameCountNeedForCalculateFps)
			{
				IsFpsJump = sparse;
				SparseStream = true;
				ResetTimeScope(currentTime);

				// ResetTimeScope has already set _lastFrameDate, so the caller must not overwrite
				// it.
				return false;
			}
		}
		else
		{
			// One in-range gap clears the uncertainty streak.
			_timeScopeFound = false;
			_uncertaintyCount = 0;
		}

		return true;
	}

	private double CalculateFps(DateTime currentTime)
	{
		var currentTimeMs = (currentTime - _firstFrameDate).TotalMilliseconds;

		// N frames span N-1 intervals, e.g. 100 frames over 4950 ms give 1000 / 4950 * 99 = 20
		// fps.
		return 1000.0 / currentTimeMs * (_frameCount - 1);
	}

	private void ResetTimeScope(DateTime currentTime)
	{
		_firstFrameDate = currentTime;

		// The current frame becomes the first frame of the new scope.
		_frameCount = 1;
		_uncertaintyCount = 0;

		_lastFrameDate = currentTime;
		_averageFrameInterval = null;

		_timeScopeFound = false;

		Fps = 0;
	}

	private static bool IsOutRange(TimeSpan baseSpan, TimeSpan checkSpan)
	{
		var checkSpanMs = Math.Abs(checkSpan.TotalMilliseconds - baseSpan.TotalMilliseconds);
		var checkSpanPerPercentage = checkSpanMs / baseSpan.TotalMilliseconds * 100;

		var result = checkSpanMs > MaxAsyncTimeDeviationMs ||
		             checkSpanPerPercentage > MaxSparseTimeDeviationPercent;

		return result;
	}

	private static bool TimeToSparse(TimeSpan baseSpan, TimeSpan checkSpan)
	{
		var compareMs = checkSpan.TotalMilliseconds;
		var baseMs = baseSpan.TotalMilliseconds;
		if (compareMs < baseMs)
		{
			return false;
		}

		var diff = compareMs - baseMs;

		// A gap is sparse only if it exceeds the average by more than three averages and by more
		// than 1000 ms, e.g. average 200 ms and gap 1300 ms gives 1100 > 600 and 1100 > 1000.
		return diff > baseMs * 3 && diff > MaxAsyncTimeDeviationMs;
	}

	private int GetNextFrameShiftCount(TimeSpan baseSpan, TimeSpan checkSpan, int currentCount)
	{
		var checkSpanMs = baseSpan.TotalMilliseconds - checkSpan.TotalMilliseconds;
		// A gap longer than the average counts as Upward, and a shorter or equal one as Downward.
		var nextFpsShift = checkSpanMs < 0 ? FpsShift.Upward : FpsShift.Downward;

		// The streak continues only while the direction stays the same. A change restarts it at 1.
		if (nextFpsShift == _currentFpsShift)
		{
			currentCount++;
		}
		else
		{
			currentCount = 1;
		}

		_currentFpsShift = nextFpsShift;

		return currentCount;
	}

	/// <summary>
	/// Defines the direction of FPS value change.
	/// </summary>
	internal enum FpsShift
	{
		/// <summary>
		/// From low to high.
		/// </summary>
		Upward,

		/// <summary>
		/// From high to low.
		/// </summary>
		Downward
	}
}
