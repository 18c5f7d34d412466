/*
 * Tracks the decoded video parameters for the attached decoder and target resolution, raising
 * ParamsChanged when they change. SetResolution, AttachDecoder, DetachDecoder and the decoder's
 * own ParamsChanged all lead to UpdateParams, which recomputes under _sync. The event fires after
 * the lock is released.
 */
using System;

using CommonTools;

class DecodedVideoParamsProvider
{
    private VideoParams _currentParams;
    private VideoResolution _resolution = VideoResolution.Empty;
    private VideoDecoder _decoder;
    private readonly object _sync = new object();

    public event Action<VideoParams> ParamsChanged;

    public VideoParams CurrentParams
    {
        get
        {
            lock (_sync)
            {
                return _currentParams;
            }
        }
    }

    public void SetResolution(VideoResolution resolution)
    {
        lock (_sync)
        {
            // Static Equals accepts null on either side, so setting the same resolution, or null
            // twice, triggers no recompute.
            if(Equals(_resolution, resolution))
            {
                return;
            }
            _resolution = resolution;
        }
        UpdateParams();
    }

    public void DetachDecoder()
    {
        lock (_sync)
        {
            if (_decoder == null)
            {
                return;
            }
            
            _decoder.ParamsChanged -= OnDecoderParamsChanged;
            _decoder = null;
        }
        UpdateParams();
    }

    public void AttachDecoder(VideoDecoder decoder)
    {
        lock (_sync)
        {
            // Passing null works like DetachDecoder; attaching the same decoder again keeps its
            // subscription and raises nothing.
            if (ReferenceEquals(_decoder, decoder))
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
        UpdateParams();
    }

    private void UpdateParams()
    {
        lock (_sync)
        {
            // Without a decoder or a non-empty resolution the params become null; an event fires
            // only when they go from non-null to null.
            if (_decoder == null || _resolution == null || _resolution.Equals(VideoResolution.Empty))
            {
                if (_currentParams == null)
                {
                    return;
                }
                _currentParams = null;
            }
            else
            {
                var previous = _currentParams;
                _currentParams = _decoder.GetOptimalDecodedVideoParams(_resolution);
                if (_currentParams.Equals(previous))
                {
                    return;
                }
            }
        }
        // Handlers run after the lock is released, so subscriber code does not execute while
        // holding _sync.
        var handler = ParamsChanged;
        if (handler == null)
        {
            return;
        }
        
        handler.Invoke(_currentParams);
    }

    private void OnDecoderParamsChanged()
    {
        UpdateParams();
    }
}
