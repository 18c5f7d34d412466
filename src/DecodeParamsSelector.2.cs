/// <summary>
/// Keeps the decode parameters chosen for the current pair of request and decoder session, and
/// raises ParamsChanged when they change. SetRequest, SetSession and ClearSession update the pair
/// under one lock and then call Recalc, which asks the session for parameters or clears them. A
/// session's disposal detaches it through its Disposed event.
/// </summary>
internal class DecodeParamsSelector {
    public event System.Action<StreamProfile> ParamsChanged;

    public StreamProfile CurrentParams {
        get {
            lock(m_lock) {
                return m_currentParams;
            }
        }
    }

    public void SetRequest(DecodeRequest request) {
        lock(m_lock) {
            // object.Equals accepts null on either side, so repeating the same request skips
            // recalculation.
            if(object.Equals(m_request, request)) {
                return;
            }

            m_request = request;
        }
        Recalc();
    }

    public void ClearSession() {
        lock(m_lock) {
            if(m_session == null) {
                return;
            }
            
            m_session.Disposed -= OnSessionDisposed;
            m_session = null;
        }
        Recalc();
    }

    public void SetSession(IDecoderSession session) {
        lock(m_lock) {
            if(ReferenceEquals(m_session, session)) {
                return;
            }

            if(m_session != null) {
                m_session.Disposed -= OnSessionDisposed;
            }
            
            m_session = session;

            // Only the current session stays subscribed to Disposed, so disposing a replaced
            // session changes nothing here.
            if(m_session != null) {
                m_session.Disposed += OnSessionDisposed;
            }
        }
        Recalc();
    }

    private void Recalc() {
        lock(m_lock) {
            // Example: if the request becomes Empty, non-null params become null and ParamsChanged
            // fires once with null. A repeat call returns silently.
            if(m_session == null
                || m_request == null
                || m_request.Equals(DecodeRequest.Empty)) {
                if(m_currentParams == null) {
                    return;
                }

                m_currentParams = null;
            }
            else {
                var prevParams = m_currentParams;
                m_currentParams = m_session.GetOptimalDecodedVideoParams(m_request);
                if(m_currentParams.Equals(prevParams)) {
                    return;
                }
            }
        }

        // The handler is invoked outside the lock.
        var handler = ParamsChanged;
        if(handler == null) {
            return;
        }

        handler(m_currentParams);
    }

    /// <summary>
    /// Disposal detaches the session, so Recalc no longer queries it.
    /// </summary>
    private void OnSessionDisposed() {
        ClearSession();
    }

    private DecodeRequest m_request = DecodeRequest.Empty;
    private IDecoderSession m_session = null;
    private StreamProfile m_currentParams = null;

    private readonly object m_lock = new object();
}
