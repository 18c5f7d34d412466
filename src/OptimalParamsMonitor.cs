using System;

internal class OptimalParamsMonitor
{
    /// <summary>
    /// Result of the latest recompute; null while no session is attached or the request is null or
    /// empty.
    /// </summary>
    private DecodedVideoParams _currentParams;
    private IDecoderSession _session;

    public event Action<DecodedVideoParams> ParamsChanged;

    public DecodedVideoParams CurrentParams
    {
        get
        {
            lock (_sync)
                return _currentParams;
        }
    }

    /// <summary>
    /// Stores the request and recomputes, but returns early when it equals the current one, so
    /// repeating a request raises no event.
    /// </summary>
    public void SetRequest(DecodeRequest request)
    {
        lock (_sync)
        {
            if (object.Equals(_request, request))
                return;
            _request = request;
        }
        UpdateParams();
    }

    public void DetachSource()
    {
        lock (_sync)
        {
            if (_session == null)
                return;
            // Unsubscribing before dropping the session stops its later resets from triggering
            // recomputes here.
            _session.DecoderReset -= new Action(OnDecoderReset);
            _session = null;
        }
        UpdateParams();
    }

    public void AttachSource(IDecoderSession session)
    {
        lock (_sync)
        {
            // Compares references, so attaching the same session again does nothing and never
            // subscribes twice.
            if ((object)_session == (object)session)
                return;
            if (_session != null)
                _session.DecoderReset -= new Action(OnDecoderReset);
            _session = session;
            if (_session != null)
                _session.DecoderReset += new Action(OnDecoderReset);
        }
        UpdateParams();
    }

    /// <summary>
    /// Recomputes the parameters and raises ParamsChanged only when they differ from the previous
    /// value; the event is raised after the lock is released.
    /// </summary>
    private void UpdateParams()
    {
        lock (_sync)
        {
            if (_session == null ||
                _request == null ||
                _request.Equals(DecodeRequest.Empty))
            {
                // Already cleared, so nothing changed and no event is raised.
                if (_currentParams == null)
                    return;
                _currentParams = null;
            }
            else
            {
                DecodedVideoParams optimal_params = _currentParams;
                _currentParams = _session.GetOptimalDecodedVideoParams(_request);
                if (_currentParams.Equals(optimal_params))
                    return;
            }
        }
        ParamsChanged?.Invoke(_currentParams);
    }

    /// <summary>
    /// A reset may change the optimal parameters for an unchanged request, so they are recomputed.
    /// </summary>
    private void OnDecoderReset()
    {
        UpdateParams();
    }

    /// <summary>
    /// Starts as Empty, which UpdateParams treats as no request.
    /// </summary>
    private DecodeRequest _request = DecodeRequest.Empty;
    private readonly object _sync = new object();
}
