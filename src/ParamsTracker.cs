/*
 * Tracks the decoded video parameters that an attached decoder session offers for a chosen quality
 * level, and raises ParamsChanged when they change. SetSource, DetachSource, SetQuality and the
 * session's own notifications all lead to UpdateResult, which recomputes under _syncRoot. The
 * result stays null until both a source and a quality other than None are set.
 */
using System;

internal class ParamsTracker
{
    #region Fields

    private readonly object _syncRoot = new object();
    private IVideoDecoderSession _source;
    private DecodedVideoParams _result;
    private QualityLevel _quality = QualityLevel.None;

    #endregion Fields

    #region Events

    public event Action<DecodedVideoParams> ParamsChanged;

    #endregion Events

    #region Properties

    public DecodedVideoParams CurrentParams
    {
        get
        {
            lock (_syncRoot)
            {
                return _result;
            }
        }
    }

    #endregion Properties

    #region Methods

    public void SetQuality(QualityLevel quality)
    {
        lock (_syncRoot)
        {
            // object.Equals accepts null on either side; an unchanged quality skips recomputation
            // and the event.
            if (object.Equals(_quality, quality))
            {
                return;
            }
            _quality = quality;
        }
        UpdateResult();
    }

    public void DetachSource()
    {
        lock (_syncRoot)
        {
            if (_source == null)
            {
                return;
            }
            _source.ParamsChanged -= OnSourceParamsChanged;
            _source = null;
        }
        UpdateResult();
    }

    public void SetSource(IVideoDecoderSession source)
    {
        lock (_syncRoot)
        {
            // Compared as references, so passing the already attached session, or null again, does
            // nothing.
            if ((object)_source == (object)source)
            {
                return;
            }
            if (_source != null)
            {
                // The old session is unsubscribed first so that its later notifications no longer
                // trigger recomputation.
                _source.ParamsChanged -= OnSourceParamsChanged;
            }
            _source = source;
            if (_source != null)
            {
                _source.ParamsChanged += OnSourceParamsChanged;
            }
        }
        UpdateResult();
    }

    private void UpdateResult()
    {
        lock (_syncRoot)
        {
            // With no source, or a quality that is null or None, the result is cleared; if it was
            // already null, no event is raised.
            if (_source == null || _quality == null || _quality.Equals(QualityLevel.None))
            {
                if (_result == null)
                {
                    return;
                }
                _result = null;
            }
            else
            {
                var result = _result;
                _result = _source.GetOptimalDecodedVideoParams(_quality);
                // The event fires only when the new parameters differ from the previous ones by
                // Equals.
                if (_result.Equals(result))
                {
                    return;
                }
            }
        }
        // Raised after the lock is released.
        ParamsChanged?.Invoke(_result);
    }

    private void OnSourceParamsChanged()
    {
        UpdateResult();
    }
    #endregion Methods
}
