using System;

// Поставщик параметров декодирования видеопотоков, учитывающий ограничения производительности, выставленные на клиенте.
internal class VideoParamsTracker
{
    // Событие, возникающее при изменении оптимальных параметров.
    public event Action<DecodedVideoParams> ParamsChanged;

    // Поставщик ограничений.
    private IDecodedVideoParamsProvider _provider = null;

    // Выставляет режим работы: реального времени или воспроизведения в прошлом.
    public void SetRequest(VideoRequest request)
    {
        lock (_sync)
        {
            // An unchanged request skips recomputation and notification.
            if (object.Equals(_request, request))
            {
                return;
            }
            _request = request;
        }
        UpdateParams();
    }

    // Сбрасывает поставщик ограничений.
    public void DetachProvider()
    {
        lock (_sync)
        {
            if (_provider == null)
            {
                return;
            }
            _provider.StreamReady -= OnStreamReady;
            _provider = null;
        }
        UpdateParams();
    }

    // Заменяет поставщик ограничений.
    public void SetProvider(IDecodedVideoParamsProvider provider)
    {
        lock (_sync)
        {
            // The same instance, including null twice, is a no-op, so a provider is never
            // subscribed twice.
            if (object.ReferenceEquals(_provider, provider))
            {
                return;
            }
            if (_provider != null)
            {
                // The old provider must no longer trigger recomputation.
                _provider.StreamReady -= OnStreamReady;
            }
            _provider = provider;
            if (_provider != null)
            {
                _provider.StreamReady += OnStreamReady;
            }
        }
        UpdateParams();
    }

    // Вычисляет оптимальные параметры и при их изменении возвращает их вызовом события.
    private void UpdateParams()
    {
        lock (_sync)
        {
            // No provider, no request or an empty request means there are no parameters; null is
            // published once, and repeated clears raise nothing.
            if (_provider == null || _request == null || _request.Equals(VideoRequest.Empty))
            {
                if (_optimalParams == null)
                {
                    return;
                }
                _optimalParams = null;
            }
            else
            {
                var previousParams = _optimalParams;
                _optimalParams = _provider.GetOptimalDecodedVideoParams(_request);
                // Listeners are notified only when the newly computed result differs from the
                // previous one.
                if (_optimalParams.Equals(previousParams))
                {
                    return;
                }
            }
        }
        // Raised after the lock is released, so handlers can call back into the tracker.
        ParamsChanged?.Invoke(_optimalParams);
    }

    // Обработчик измененений в поставщике ограничений.
    private void OnStreamReady()
    {
        UpdateParams();
    }

    // Оптимальные параметры.
    private DecodedVideoParams _optimalParams;

    // Получает оптимальные параметры.
    public DecodedVideoParams CurrentParams
    {
        get
        {
            lock (_sync)
            {
                return _optimalParams;
            }
        }
    }

    // Выставленный режим работы: реального времени или воспроизведения в прошлом.
    private VideoRequest _request = VideoRequest.Empty;

    // Объект синхронизации доступа к полям.
    private readonly object _sync = new object();
}
