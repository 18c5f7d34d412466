/*
 * Keeps the current decoded video parameters in step with a requested quality and an attached
 * optimizer, and raises ParamsChanged when they change. Setting the quality, attaching or
 * releasing the optimizer, and the optimizer's own notifications all lead to UpdateParams. One
 * lock object guards the shared fields.
 */
using System;


internal class VideoParamsSelector
{
    private DecodedVideoParams m_decodedParams;
    private IVideoParamsRequest m_requestedQuality = IVideoParamsRequest.None;
    private IVideoParamsOptimizer m_optimizer;
    private readonly object m_synchObj = new object();
    public event System.Action<DecodedVideoParams> ParamsChanged;


    public DecodedVideoParams DecodedParams
    {
        get
        {
            lock (m_synchObj)
                return m_decodedParams;
        }
    }


    public void SetRequestedQuality(IVideoParamsRequest quality)
    {
        lock (m_synchObj)
        {
            if (Equals(m_requestedQuality, quality))
                return;

            m_requestedQuality = quality;
        }

        UpdateParams();
    }


    public void ReleaseDecoder()
    {
        lock (m_synchObj)
        {
            if (m_optimizer == null)
                return;

            m_optimizer.OptimalParamsChanged -= OnOptimalParamsChanged;
            m_optimizer = null;
        }

        UpdateParams();
    }


    public void AttachDecoder(IVideoParamsOptimizer optimizer)
    {
        lock (m_synchObj)
        {
            // Casting to object forces a reference comparison, so re-attaching the same instance
            // does nothing and the handler is never subscribed twice.
            if ((object)m_optimizer == (object)optimizer)
                return;

            if (m_optimizer != null)
                m_optimizer.OptimalParamsChanged -= OnOptimalParamsChanged;

            m_optimizer = optimizer;

            if (m_optimizer != null)
                m_optimizer.OptimalParamsChanged += OnOptimalParamsChanged;
        }
        UpdateParams();
    }


    private void UpdateParams()
    {
        lock (m_synchObj)
        {
            // Without both an optimizer and a quality other than None there is nothing to compute,
            // so the parameters are cleared; the event fires only if they were non-null before.
            if (m_optimizer == null || 
                m_requestedQuality == null ||
                m_requestedQuality.Equals(IVideoParamsRequest.None))
            {
                if (m_decodedParams == null)
                    return;

                m_decodedParams = null;
            }
            else
            {
                DecodedVideoParams oldParams = m_decodedParams;
                m_decodedParams = m_optimizer.GetOptimalDecodedVideoParams(m_requestedQuality);
                // Parameters equal to the previous ones raise no event.
                if (m_decodedParams.Equals(oldParams))
                    return;
            }
        }

        // Raised after leaving the lock, so handlers run without holding m_synchObj.
        ParamsChanged?.Invoke(m_decodedParams);
    }


    private void OnOptimalParamsChanged()
    {
        UpdateParams();
    }
}
