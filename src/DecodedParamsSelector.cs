/*
 * Tracks a target resolution and a decoder, asks the decoder for its optimal decoded parameters
 * when either changes or the decoder reports a change, and raises DecodedParamsChanged only when
 * the stored result changes. One lock guards all state, and the event is raised after it is
 * released.
 */
using System;

internal class DecodedParamsSelector
{
	private readonly object _sync = new object();

	private StreamResolutionKey _target = StreamResolutionKey.Empty;

	private IDecodedVideoParamsProvider _decoder;

	private DecodingSettings _decodedParams;

	public DecodingSettings DecodedParams
	{
		get
		{
			lock (_sync)
			{
				return _decodedParams;
			}
		}
	}

	public event Action<DecodingSettings> DecodedParamsChanged;

	public void SetTarget(StreamResolutionKey target)
	{
		lock (_sync)
		{
			if (_target.Equals(target))
			{
				return;
			}
			_target = target;
		}
		UpdateDecodedParams();
	}

	public void DetachDecoder()
	{
		lock (_sync)
		{
			if (_decoder == null)
			{
				return;
			}
			// Unsubscribing first means the detached decoder's later ParamsChanged events no
			// longer trigger updates here.
			_decoder.ParamsChanged -= OnDecoderParamsChanged;
			_decoder = null;
		}
		UpdateDecodedParams();
	}

	public void SetDecoder(IDecodedVideoParamsProvider decoder)
	{
		lock (_sync)
		{
			if (_decoder == decoder)
			{
				return;
			}
			if (_decoder != null)
			{
				_decoder.ParamsChanged -= OnDecoderParamsChanged;
			}
			_decoder = decoder;
			if (_decoder != null)
			{
				_decoder.ParamsChanged += OnDecoderParamsChanged;
			}
		}
		UpdateDecodedParams();
	}

	private void UpdateDecodedParams()
	{
		lock (_sync)
		{
			// Without a decoder or a non-empty target the result is cleared; an already null
			// result returns early, so no event fires.
			if (_decoder == null || _target == null || _target.Equals(StreamResolutionKey.Empty))
			{
				if (_decodedParams == null)
				{
					return;
				}
				_decodedParams = null;
			}
			else
			{
				DecodingSettings d = _decodedParams;
				_decodedParams = _decoder.GetOptimalDecodedVideoParams(_target);
				// An equal result returns early, so a repeated query raises no event.
				if (_decodedParams.Equals(d))
				{
					return;
				}
			}
		}
		// Handlers receive null when the result was cleared.
		this.DecodedParamsChanged?.Invoke(_decodedParams);
	}

	private void OnDecoderParamsChanged()
	{
		UpdateDecodedParams();
	}
}
