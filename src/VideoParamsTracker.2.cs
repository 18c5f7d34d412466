/*
 * Keeps a cached set of decoded video params, worked out from a requested format and an optional
 * provider. It recomputes them whenever either input changes or the provider raises its change
 * event. One lock guards all state, and ParamsChanged is raised outside it only when the value
 * actually changes; null means there is no usable source or format.
 */
using System;

internal class VideoParamsTracker
{
    private DecodedVideoParams _currentParams;
    private IOptimalParamsProvider _source;
    public event Action<DecodedVideoParams> ParamsChanged;

    public DecodedVideoParams CurrentParams
    {
        get
        {
            lock(_sync)
                return _currentParams;
        }
    }

    public void SetRequestedFormat(VideoFormat format)
    {
        lock(_sync)
        {
            if(Equals(_requestedFormat, format))
                return;
                
            _requestedFormat = format;
        }
        
        UpdateParams();
    }
    
    public void DetachSource()
    {
        lock(_sync)
        {
            if(_source == null)
                return;
            
            _source.OptimalParamsChanged -= OnOptimalParamsChanged;
            _source = null;
        }
        
        UpdateParams();
    }
    
    public void SetSource(IOptimalParamsProvider source)
    {
        lock(_sync)
        {
            // Compares references, so passing in the provider that is already attached does not
            // resubscribe it or recompute.
            if((object)_source == (object)source)
                return;
            
            if(_source != null)
                _source.OptimalParamsChanged -= OnOptimalParamsChanged;
            _source = source;
            if(_source != null)
                _source.OptimalParamsChanged += OnOptimalParamsChanged;
        }
        
        UpdateParams();
    }

    void UpdateParams()
    {
        lock(_sync)
        {
            // An Unknown format is treated like a missing one and clears the params.
            if(_source == null || _requestedFormat == null || _requestedFormat.Equals(VideoFormat.Unknown))
            {
                // The params are already cleared, so no event is raised.
                if(_currentParams == null)
                    return;
                
                _currentParams = null;
            }
            else
            {
                var oldParams = _currentParams;
                    
                _currentParams = _source.GetOptimalDecodedVideoParams(_requestedFormat);
                if(_currentParams.Equals(oldParams))
                    return;
            }
        }
        
        ParamsChanged?.Invoke(_currentParams);
    }
    
    void OnOptimalParamsChanged()
    {
        UpdateParams();
    }

    /// <summary>
    /// Starts as Unknown, so the params stay null until both a real format and a source are set.
    /// </summary>
    private VideoFormat _requestedFormat = VideoFormat.Unknown;
    private readonly object _sync = new object();
}
