/*
 * Keeps the render options for decoded video, derived from an attached IVideoDecoder and the
 * requested decoder parameters, and raises ParamsChanged when they change. SetDecoderParams,
 * AttachProvider, DetachProvider and the provider's own ParametersChanged event all end in
 * UpdateParams, which recomputes the value under one shared lock. The event is raised outside that
 * lock, and it carries null when there is no provider or no usable decoder parameters.
 */
using System;

internal class DecodedVideoParamsTracker
{
    #region Приватные поля

    /// <summary>
    /// Параметры декодированного видео с текущего потока
    /// </summary>
    private RenderOptions _currentParams;

    /// <summary>
    /// Параметры дешифрации видео, оптимального к использованию с текущим потоком
    /// </summary>
    private OptimalVideoDecoderParams _decoderParams = OptimalVideoDecoderParams.Empty;

    /// <summary>
    /// Поставщик параметров декодированного видео
    /// </summary>
    private IVideoDecoder _provider = null;

    #endregion // Приватные поля


    #region События

    /// <summary>
    /// Событие, возникающее, когда изменяются параметры декодированного видео
    /// с исходного потока
    /// </summary>
    public event Action<RenderOptions> ParamsChanged;

    #endregion // События

    #region Открытые атрибуты

    /// <summary>
    /// Параметры декодированного видео с текущего потока
    /// </summary>
    public RenderOptions CurrentParams
    {
        get
        {
            // The lock makes this read see the value last written by UpdateParams on another
            // thread.
            lock (_lock)
            {
                return _currentParams;
            }
        }
    }

    #endregion // Открытые атрибуты

    #region Открытые методы

    /// <summary>
    /// Задает размер отображаемого изображения
    /// </summary>
    public void SetDecoderParams(OptimalVideoDecoderParams optimalVideoDecoderParams)
    {
        lock (_lock)
        {
            // The static Equals reaches the overridden OptimalVideoDecoderParams.Equals, so
            // parameters equal by value skip the recompute and the event.
            if (Equals(_decoderParams, optimalVideoDecoderParams))
                return;
            _decoderParams = optimalVideoDecoderParams;
        }

        UpdateParams();
    }

    public void DetachProvider()
    {
        lock (_lock)
        {
            if (_provider is null)
                return;

            _provider.ParametersChanged -= OnProviderParametersChanged;
            _provider = null;
        }

        UpdateParams();
    }

    /// <summary>
    /// Задает поставщика параметров декодированного видео
    /// </summary>
    /// <param name="optimalDecodedVideoParamsProvider">Поставщик параметров декодированного видео</param>
    public void AttachProvider(IVideoDecoder optimalDecodedVideoParamsProvider)
    {
        lock (_lock)
        {
            // Attaching the same instance again returns early, so its handler is never subscribed
            // twice.
            if (ReferenceEquals(_provider, optimalDecodedVideoParamsProvider))
                return;

            // The old provider is unsubscribed before the switch, so its later changes no longer
            // trigger updates.
            if (_provider != null)
                _provider.ParametersChanged -= OnProviderParametersChanged;

            _provider = optimalDecodedVideoParamsProvider;

            if (_provider != null)
                _provider.ParametersChanged += OnProviderParametersChanged;
        }

        UpdateParams();
    }

    #endregion // Открытые методы

    #region Приватные методы

    private void UpdateParams()
    {
        RenderOptions optimalParameters;

        lock (_lock)
        {
            // With no provider, or with null or Empty parameters, there is nothing to compute, and
            // the options are reset to null.
            if (_provider == null || _decoderParams == null || _decoderParams.Equals(OptimalVideoDecoderParams.Empty))
            {
                // Already null means nothing changed, so no event is raised.
                if (_currentParams == null)
                    return;

                _currentParams = null;
            }
            else
            {
                var optimalVideoParamsOld = _currentParams;

                // The provider is queried while the lock is held.
                _currentParams = _provider.GetOptimalDecodedVideoParams(_decoderParams);

                // An unchanged result returns without raising ParamsChanged.
                if (_currentParams.Equals(optimalVideoParamsOld))
                    return;
            }

            // Captured inside the lock so the handler receives the value computed by this call.
            optimalParameters = _currentParams;
        }

        // Raised after the lock is released, so handlers can read CurrentParams or call back into
        // the tracker.
        ParamsChanged?.Invoke(optimalParameters);
    }

    private void OnProviderParametersChanged()
    {
        UpdateParams();
    }

    #endregion // Приватные методы

    #region Поля

    /// <summary>
    /// Объект блокировки
    /// </summary>
    private readonly object _lock = new object();

    #endregion // Поля
}
