/*
 * Keeps the decoded video parameters in step with the desired parameters and the attached decoder.
 * They are recomputed whenever either changes or the decoder raises ParamsChanged. One lock guards
 * all state. Update recomputes under that lock and raises DecodedParamsChanged after releasing it,
 * and only when the result differs.
 */
#region Using Directives

using System;

#endregion

/// <summary>
/// Tracks the decoded video parameters that best match the desired
/// parameters for the currently attached video decoder.
/// </summary>
class VideoParamsTracker
{
	#region Public Interface

	public event Action<DecodedVideoParams> DecodedParamsChanged;

	public DecodedVideoParams DecodedParams
	{
		get
		{
			lock (_sync)
				return _decodedParams;
		}
	}

	public void SetDesiredParams(DesiredVideoParams desiredParams)
	{
		lock (_sync)
		{
			if (Equals(_desiredParams, desiredParams))
				return;

			_desiredParams = desiredParams;
		}

		Update();
	}

	public void DetachSource()
	{
		lock (_sync)
		{
			if (_source == null)
				return;

			_source.ParamsChanged -= OnSourceParamsChanged;

			_source = null;
		}

		Update();
	}

	public void AttachSource(IVideoDecoder source)
	{
		lock (_sync)
		{
			// Reattaching the same decoder returns early, so the handler is never subscribed
			// twice.
			if (ReferenceEquals(_source, source))
				return;

			if (_source != null)
				_source.ParamsChanged -= OnSourceParamsChanged;

			_source = source;

			if (_source != null)
				_source.ParamsChanged += OnSourceParamsChanged;
		}

		Update();
	}

	#endregion

	#region Private Implementation

	private void Update()
	{
		lock (_sync)
		{
			// With no source or no desired parameters the result is cleared to null, and the event
			// fires only if it was not already null.
			if (_source == null ||
				_desiredParams == null ||
				_desiredParams.Equals(DesiredVideoParams.None))
			{
				if (ReferenceEquals(_decodedParams, null))
					return;

				_decodedParams = null;
			}
			else
			{
				var old = _decodedParams;

				_decodedParams = _source.GetOptimalDecodedVideoParams(_desiredParams);

				if (_decodedParams.Equals(old))
					return;
			}
		}

		// Raised after leaving the lock, so handlers can call back into this tracker without
		// holding it.
		var evt = DecodedParamsChanged;

		if (evt != null)
			evt(_decodedParams);
	}

	private void OnSourceParamsChanged()
	{
		Update();
	}

	private DecodedVideoParams _decodedParams;

	private IVideoDecoder _source;

	private DesiredVideoParams _desiredParams =
		DesiredVideoParams.None;

	private readonly object _sync = new object();

	#endregion
}
