/*
 * Builds decoded-video distributors from decoder settings and forwards their frames to
 * subscribers, swapping to new settings without a gap in the picture. Settings requests come from
 * the settings source, from StartReceiveVideo and from StopReceiveVideo, and all pass through
 * OnSettingsChanged. That method stores the latest request and starts a background task only when
 * none is queued. The task applies the request after it stays unchanged for 16 ms. The first
 * distributor becomes active at once; a later one waits as pending until it decodes a frame
 * successfully, then replaces the active one. Shared fields are guarded by _syncRoot, and
 * StartReceiveVideo must run before any distributor can be built.
 */
using System;
using System.Threading.Tasks;
using Gardalor;
using System.Drawing;
using Gardalor.Config;
using Gardalor.DecodingProviding;
using Gardalor.DecodingSystem;
using Gardalor.RealTimeFrameProviding;

public class OptimalDecodedVideoReceiver : IDisposable
{
    /// <summary>
    /// Decoder handed to StartReceiveVideo; it is null while stopped, which makes TryApplySettings
    /// tear down instead of building.
    /// </summary>
    private IVideoDecoder _optimalDecodedVideoCalculator;
    private DecoderConfig _currentSettings;
    /// <summary>
    /// Distributor whose frames currently reach DecodedFrameReceived, built from _currentSettings.
    /// </summary>
    private IDecodedVideoDistributor<IMutableVideoFrame>
        _activeDistributor;
    /// <summary>
    /// Settings and distributor waiting for their first successful frame before they replace the
    /// active pair.
    /// </summary>
    private DecoderConfig _pendingSettings;
    private IDecodedVideoDistributor<IMutableVideoFrame>
        _pendingDistributor;
    private readonly SettingsSource _settingsSource = new SettingsSource();
    private bool _isDisposed;
        private readonly object _syncRoot = new object();
    /// <summary>
    /// Non-null while an apply task is queued, so further requests only update _requestedSettings
    /// instead of starting another task.
    /// </summary>
    private Task _applySettingsTask;
    private DecodedVideoProvider _decodedVideoProvider;
    private IRawFramesProvider _rawFramesProvider;
    private AdditionalDecodingInfo _additionalDecodingInfo;
    /// <summary>
    /// Latest requested settings, overwritten by each request; the apply loop reads it twice to
    /// detect changes.
    /// </summary>
    private DecoderConfig _requestedSettings;
    /// <summary>
    /// Receiver from the most recent CaptureFrameAsync call, disposed when a new capture starts or
    /// when distributors are released.
    /// </summary>
    private DecodedFrameReceiver _frameReceiver;
    public event Action<DecodedFrameStatus, IMutableVideoFrame>
        DecodedFrameReceived;
    public event Action<DecoderConfig> ActiveSettingsChanged;

    public DecoderConfig CurrentSettings
    {
        get
        {
            lock (_syncRoot)
            {
                // After Dispose callers see null rather than the last applied settings.
                if (_isDisposed)
                {
                    return(null);
                }
                else
                {
                    return(_currentSettings);
                }
            }
        }
    }

    public OptimalDecodedVideoReceiver()
    {
        // Stays empty until the first non-null frame is processed.
        FrameSize = Int32Size.Empty;
        _settingsSource.SettingsChanged
            += OnSettingsChanged;
    }

    public Int32Size FrameSize
    {
        get
        {
            return(_frameSize);
        }

        private set
        {
            _frameSize = value;
        }
    }

    private Int32Size _frameSize;

    public void Dispose()
    {
        lock (_syncRoot)
        {
            if (_isDisposed)
            {
                return;
            }

            // Detaching first stops the settings source from queuing new apply tasks while
            // resources are being released.
            _settingsSource.SettingsChanged
                -= OnSettingsChanged;
            ReleaseResources();
            _currentSettings = null;
            // Clearing the events drops all subscribers, so frames still arriving from a
            // distributor reach no one.
            DecodedFrameReceived = null;
            ActiveSettingsChanged = null;
            _applySettingsTask = null;
            _isDisposed = true;
        }
    }

    public void StartReceiveVideo(DecodedVideoProvider decodedVideoProvider
        , IRawFramesProvider rawFramesProvider
        , AdditionalDecodingInfo additionalDecodingInfo
        , IVideoDecoder optimalDecodedVideoCalculator)
    {
        if (decodedVideoProvider == null)
        {
            throw new ArgumentNullException("decodedVideoProvider");
        }

        if (rawFramesProvider == null)
        {
            throw new ArgumentNullException("rawFramesProvider");
        }

        if (additionalDecodingInfo == null)
        {
            throw new ArgumentNullException("additionalDecodingInfo");
        }

        if (optimalDecodedVideoCalculator == null)
        {
            throw new ArgumentException(string.Format("{0} == null"
                , "optimalDecodedVideoCalculator"));
        }

        // These checks run outside the lock, so a second start without StopReceiveVideo in between
        // throws.
        if (_decodedVideoProvider != null)
        {
            throw new GardalorException($"StartReceiveVideo -> "
                                      +$"_decodedVideoProvider != null");
        }

        if (_optimalDecodedVideoCalculator != null)
        {
            throw new GardalorException($"StartReceiveVideo -> "
                                      +$"_optimalDecodedVideoCalculator != null");
        }

        lock (_syncRoot)
        {
            // On a disposed receiver nothing is stored, but the settings source is still started
            // below.
            if (_isDisposed)
            {
                return;
            }
            _decodedVideoProvider = decodedVideoProvider;
            _rawFramesProvider = rawFramesProvider;
            _additionalDecodingInfo = additionalDecodingInfo;
            _optimalDecodedVideoCalculator = optimalDecodedVideoCalculator;
        }

        // The current settings are pushed explicitly so the first distributor is built even if the
        // source raises no change event.
        _settingsSource.Start(_optimalDecodedVideoCalculator);
        OnSettingsChanged(_settingsSource.CurrentSettings);
    }

    public void ApplyUpdate(SettingsUpdate update)
    {
        _settingsSource.ApplyUpdate(update);
    }

    public void StopReceiveVideo()
    {
        lock (_syncRoot)
        {
            // When the receiver was never started there is nothing to release and no settings are
            // pushed.
            if (_optimalDecodedVideoCalculator == null
                    && _decodedVideoProvider == null)
            {
                return;
            }

            if (_isDisposed)
            {
                return;
            }

            ReleaseResources();
        }

        // With the provider now null, the queued apply clears _currentSettings and raises
        // ActiveSettingsChanged(null) if something was active.
        OnSettingsChanged(_settingsSource.CurrentSettings);
    }

    public async Task<Tuple<Bitmap, DateTime>> CaptureFrameAsync(
        IFrameTransformer transformer)
    {
        DecodedFrameReceiver decodedFrameReceiver;
        lock (_syncRoot)
        {
            // Only one capture can be outstanding; starting another disposes the previous
            // receiver. The new one gets CreateDistributor so it can build its own distributor
            // from the current settings.
            _frameReceiver?.Dispose();
            _frameReceiver = new DecodedFrameReceiver
                (FrameSize, _currentSettings
                , CreateDistributor, transformer);
            decodedFrameReceiver = _frameReceiver;
        }

        // Awaited outside the lock so frame delivery and settings changes are not blocked while
        // waiting for the bitmap.
        return await decodedFrameReceiver.GetBitmapWithTimeAsync();
    }

    private void ReleaseResources()
    {
        ReleaseDistributors();
        _decodedVideoProvider = null;
        _rawFramesProvider = null;
        _additionalDecodingInfo = null;
        _optimalDecodedVideoCalculator = null;
        _settingsSource.Stop();
    }

    private void ReleaseDistributors()
    {
        // Both handlers are removed because a pending distributor may have been promoted and carry
        // either one; removing a handler that is not attached has no effect.
        if (_pendingDistributor != null)
        {
            _pendingDistributor.FrameDecoded
                -= OnPendingFrameDecoded;
            _pendingDistributor.FrameDecoded
                -= OnActiveFrameDecoded;
            _pendingDistributor.Dispose();
            _pendingDistributor = null;
        }

        _pendingSettings = null;

        if (_activeDistributor != null)
        {
            _activeDistributor.FrameDecoded
                -= OnPendingFrameDecoded;
            _activeDistributor.FrameDecoded
                -= OnActiveFrameDecoded;
            _activeDistributor.Dispose();
            _activeDistributor = null;
        }

        _frameReceiver?.Dispose();
    }

    private void OnSettingsChanged(
        DecoderConfig settings)
    {
        lock (_syncRoot)
        {
            // The newest request always replaces the stored one; a queued task will pick it up on
            // its next comparison.
            _requestedSettings = settings;
            if (_applySettingsTask != null)
            {
                return;
            }
            _applySettingsTask = Task.Run(RunApplySettings);
        }
    }

    private async Task ApplySettingsAsync()
    {
        try
        {
            // Debounce loop: take a snapshot, wait 16 ms, then compare. For example, requests
            // arriving every 10 ms keep the loop spinning, and a request is applied only once 16
            // ms pass without a change.
            await Task.Delay(16)
                .ConfigureAwait(false);

            while (true)
            {
                DecoderConfig previousSettings;

                lock (_syncRoot)
                {
                    if (_isDisposed)
                    {
                        return;
                    }
                    previousSettings = _requestedSettings;
                }

                await Task.Delay(16)
                    .ConfigureAwait(false);

                DecoderConfig settings;

                lock (_syncRoot)
                {
                    settings = _requestedSettings;

                    if (_isDisposed)
                    {
                        return;
                    }

                    // A null-aware comparison: null equals null, otherwise DecoderConfig.Equals
                    // decides; any difference restarts the wait.
                    if (settings == null
                            ? previousSettings != null
                            : !settings.Equals(previousSettings))
                    {
                        continue;
                    }

                    // Clearing the marker before applying lets a request that arrives during
                    // TryApplySettings start a fresh task.
                    _applySettingsTask = null;
                }

                if (!TryApplySettings(settings))
                {
                    // A failed apply queues the latest request again.
                    lock (_syncRoot)
                    {
                        OnSettingsChanged(_requestedSettings);
                    }
                }

                break;
            }
        }
        catch (Exception ex)
        {
            // Exceptions are logged and not rethrown, so the task ends without faulting for any
            // observer.
            ErrorLogger.LogError(ex,
                "Ошибка при применени параметров в "
                + "OptimalDecodedVideoReceiver");
        }
    }

    private bool TryApplySettings(
        DecoderConfig settings)
    {
        // The flag and the new settings are recorded under the lock; the event fires in finally,
        // after the lock has been released, so handlers run without holding _syncRoot.
        var flag = false;
        DecoderConfig aNew = null;
        try
        {
            lock (_syncRoot)
            {
                if (_isDisposed)
                {
                    return true;
                }

                // A missing provider or decoder (stopped) or null settings tears everything down;
                // the event fires with null only when settings had been active.
                if (_decodedVideoProvider == null
                        || _optimalDecodedVideoCalculator == null
                        || settings == null)
                {
                    var isReceiving = _currentSettings != null;
                    ReleaseDistributors();
                    _currentSettings = null;

                    if (isReceiving)
                    {
                        flag = true;
                    }

                    return true;
                }

                // A newer request replaces a pending distributor that has not yet produced a
                // frame.
                if (_pendingDistributor != null)
                {
                    _pendingDistributor.FrameDecoded
                        -= OnPendingFrameDecoded;
                    _pendingDistributor?.Dispose();
                    _pendingDistributor = null;
                }

                var frameDecoderOptimal = CreateDistributor(settings);

                // With nothing active there is no picture to preserve, so the new distributor
                // becomes active at once; unsubscribing before subscribing keeps exactly one
                // handler attached.
                if (_activeDistributor == null)
                {
                    _currentSettings = settings;
                    _activeDistributor = frameDecoderOptimal;
                    _activeDistributor.FrameDecoded
                        -= OnActiveFrameDecoded;
                    _activeDistributor.FrameDecoded
                        += OnActiveFrameDecoded;
                    flag = true;
                    aNew = _currentSettings;
                    return(true);
                }

                // Otherwise the old active distributor keeps delivering frames until the pending
                // one decodes successfully.
                _pendingSettings = settings;
                _pendingDistributor = frameDecoderOptimal;
                _pendingDistributor.FrameDecoded
                    -= OnPendingFrameDecoded;
                _pendingDistributor.FrameDecoded
                    += OnPendingFrameDecoded;
            }
        }
        finally
        {
            if (flag)
            {
                ActiveSettingsChanged?.Invoke(aNew);
            }
        }

        return true;
    }

    private IDecodedVideoDistributor<IMutableVideoFrame>
        CreateDistributor(
            DecoderConfig settings)
    {
        IDecodedVideoDistributor<IMutableVideoFrame
            > frameDecoderOptimal;

        // UseGpuDecoding selects the GPU distributor or the shared-memory one; both receive the
        // same arguments, and rotation is always None.
        if (settings.UseGpuDecoding)
        {
            frameDecoderOptimal =
                _decodedVideoProvider.CreateGpuVideoDistributor
                (_rawFramesProvider, settings.RenderSize
                , settings.StreamType, RotationModes.None
                , _additionalDecodingInfo
                , settings.ScaleQuality);
        }
        else
        {
            frameDecoderOptimal =
                _decodedVideoProvider
                .CreateSharedMemoryVideoDistributor
                (_rawFramesProvider, settings.RenderSize
                , settings.StreamType, RotationModes.None
                , _additionalDecodingInfo
                , settings.ScaleQuality);
        }

        return(frameDecoderOptimal);
    }

    private void OnPendingFrameDecoded(
        DecodedFrameStatus status, IMutableVideoFrame frame)
    {
        // Only a successful decode promotes the pending distributor; failed frames from it are
        // dropped and not forwarded.
        if (status != DecodedFrameStatus.SuccesDecoded)
        {
            return;
        }

        DecoderConfig aNew;
        lock (_syncRoot)
        {
            if (_isDisposed)
            {
                return;
            }

            // The pending distributor may already have been replaced or released between raising
            // the event and taking the lock.
            if (_pendingDistributor == null)
            {
                return;
            }

            // Handlers are swapped so that later frames from this distributor take the plain
            // active path.
            _pendingDistributor.FrameDecoded
                    -= OnPendingFrameDecoded;
            _pendingDistributor.FrameDecoded
                    -= OnActiveFrameDecoded;
            _pendingDistributor.FrameDecoded
                    += OnActiveFrameDecoded;
            _activeDistributor?.Dispose();
            _activeDistributor = _pendingDistributor;
            _currentSettings = _pendingSettings;
            _pendingDistributor = null;
            _pendingSettings = null;
            aNew = _currentSettings;
        }

        // The settings change is announced before the promoting frame is forwarded, and both
        // happen outside the lock.
        ActiveSettingsChanged?.Invoke(aNew);

        ProcessDecodedFrame(status, frame);
    }

    private void OnActiveFrameDecoded(DecodedFrameStatus status
        , IMutableVideoFrame frame)
    {
        ProcessDecodedFrame(status, frame);
    }

    private void ProcessDecodedFrame(DecodedFrameStatus status
        , IMutableVideoFrame frame)
    {
        // Each non-null frame updates FrameSize without taking the lock; CaptureFrameAsync reads
        // it when it creates a receiver.
        if (frame != null)
        {
            FrameSize = new Int32Size(frame.Width
                , frame.Height);
        }
        DecodedFrameReceived?.Invoke(status, frame);
    }

    /// <summary>
    /// Gives Task.Run a Func&lt;Task&gt;, so the task it returns completes only when
    /// ApplySettingsAsync finishes.
    /// </summary>
    private Task RunApplySettings()
    {
        return(ApplySettingsAsync());
    }
}
