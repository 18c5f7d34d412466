/*
 * Receives decoded video frames through a decoder built from settings chosen by a
 * DecodedParamsSelector, and switches decoders without a gap when those settings change. Each
 * settings change goes to ParametersChanged, which records the latest value and starts one
 * background task. That task waits until the value has stayed the same across a 16 ms interval,
 * then applies it in ProcessAdjustments. The first decoder becomes active at once; later ones stay
 * pending until they decode a frame, then replace the active one. Shared state is guarded by
 * _locker, and SessionChanged is raised after the lock is released.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;

using Gardalor;
using Gardalor.DecodingProviding;
using Gardalor.DecodingSystem;
using Gardalor.RealTimeFrameProviding;



public class OptimalVideoReceiver : IDisposable
{
  /// <summary>
  /// Set by StartReceiveVideo and cleared by CleanCurrentData; while it or _decodedVideoProvider is
  /// null, ProcessAdjustments tears the session down instead of building a decoder.
  /// </summary>
  private IDecodedVideoParamsProvider _optimalDecodedVideoCalculator;
  /// <summary>
  /// Settings of the active decoder, whose frames are forwarded to FrameDecoded; CurrentSession
  /// returns this value.
  /// </summary>
  private DecodingSettings _parametersFoDecodeCopiedRawFrames;
  /// <summary>
  /// Active decoder; it stays in place until a pending decoder produces its first good frame.
  /// </summary>
  private IDecodedVideoDistributor<IFrameReference> _decoderForCopedRawFrames;
  private DecodingSettings _parametersFoDecodeCopiedRawFramesForPreview;
  /// <summary>
  /// Pending decoder built for newer settings; it is subscribed only to RaisePreviewAndSaveFrame
  /// until promoted.
  /// </summary>
  private IDecodedVideoDistributor<IFrameReference> _decoderForCopedRawFramesForPreview;
  private bool _dispose;
  /// <summary>
  /// Non-null while the settling task runs, so ParametersChanged starts at most one task at a time.
  /// </summary>
  private Task _worker;
  private IVideoDistributorFactory _decodedVideoProvider;
  private IRawFramesProvider _rawFramesProvider;
  private AdditionalDecodingInfo _additionalDecodingInfo;
  /// <summary>
  /// Latest settings handed to ParametersChanged; the worker compares snapshots of it to decide
  /// when they have settled.
  /// </summary>
  private DecodingSettings _parametersForLastAdjustments;
  private OriginalSizeBitmapProvider _rawFramesPreviewCopier;
  private Int32Size _currentFrameSize;
  private readonly object _locker = new object();
  private readonly DecodedParamsSelector _decodedParamsSelector = new DecodedParamsSelector();

  /// <summary>
  /// Вызывается когда декодируется кадр и он готов к отрисовке.
  /// </summary>
  public event Action<DecodedFrameStatus, IFrameReference> FrameDecoded;

  /// <summary>
  /// Вызывается когда производится смена текущих параметров получения видеопотока.
  /// </summary>
  public event Action<DecodingSettings> SessionChanged;

  /// <summary>
  /// Текущие параметры потока видео.
  /// Null если задача трансляции не запущена.
  /// </summary>
  public DecodingSettings CurrentSession
  {
    get
    {
      // Returns null after Dispose or before any decoder has been made active.
      lock (_locker)
      {
        if (_dispose)
          return null;
        return _parametersFoDecodeCopiedRawFrames;
      }
    }
  }

  public Int32Size FrameSize
  {
    get { return _currentFrameSize; }
    private set { _currentFrameSize = value; }
  }

  public OptimalVideoReceiver()
  {
    FrameSize = Int32Size.Empty;
    _decodedParamsSelector.DecodedParamsChanged += ParametersChanged;
  }

  /// <summary>
  /// Under the lock it detaches from the selector, drops decoders and providers, clears both events
  /// and sets _dispose, which the worker and the frame callbacks check before doing anything.
  /// </summary>
  public void Dispose()
  {
    lock (_locker)
    {
      if (_dispose)
        return;
      _decodedParamsSelector.DecodedParamsChanged -= ParametersChanged;
      CleanCurrentData();
      _parametersFoDecodeCopiedRawFrames = null;
      FrameDecoded = null;
      SessionChanged = null;
      _worker = null;
      _dispose = true;
    }
  }

  /// <summary>
  /// Вызывается пользователем когда ему необходимо начать получение потока видео, у которого должен контролироваться размер и качество.
  /// </summary>
  public void StartReceiveVideo(IVideoDistributorFactory decodedVideoProvider, IRawFramesProvider rawFramesProvider,
    AdditionalDecodingInfo additionalDecodingInfo, IDecodedVideoParamsProvider optimalDecodedVideoCalculator)
  {
    if (decodedVideoProvider == null)
      throw new ArgumentNullException("decodedVideoProvider");
    if (rawFramesProvider == null)
      throw new ArgumentNullException("rawFramesProvider");
    if (additionalDecodingInfo == null)
      throw new ArgumentNullException("additionalDecodingInfo");
    if (optimalDecodedVideoCalculator == null)
      throw new ArgumentException("optimalDecodedVideoCalculator == null");

    // A second start is refused until StopReceiving or Dispose has cleared the providers.
    if (_decodedVideoProvider != null)
      throw new GardalorException("StartReceiveVideo -> _decodedVideoProvider != null");
    if (_optimalDecodedVideoCalculator != null)
      throw new GardalorException("StartReceiveVideo -> _optimalDecodedVideoCalculator != null");

    lock (_locker)
    {
      if (_dispose)
        return;

      _decodedVideoProvider = decodedVideoProvider;
      _rawFramesProvider = rawFramesProvider;
      _additionalDecodingInfo = additionalDecodingInfo;
      _optimalDecodedVideoCalculator = optimalDecodedVideoCalculator;
    }

    // Handing the calculator to the selector and then posting its current params starts the first
    // decoder build through the worker.
    _decodedParamsSelector.SetDecoder(_optimalDecodedVideoCalculator);
    ParametersChanged(_decodedParamsSelector.DecodedParams);
  }

  /// <summary>
  /// Any change the selector reports through DecodedParamsChanged, subscribed in the constructor,
  /// reaches ParametersChanged and the worker.
  /// </summary>
  public void RequestSession(StreamResolutionKey resolutionKey)
  {
    _decodedParamsSelector.SetTarget(resolutionKey);
  }

  /// <summary>
  /// Вызывается пользователем, когда ему необходимо прекратить передачу видео потока с заданными параметрами.
  /// </summary>
  public void StopReceiving()
  {
    // Returns early when nothing was started or the receiver is disposed.
    lock (_locker)
    {
      if (_optimalDecodedVideoCalculator == null && _decodedVideoProvider == null)
        return;
      if (_dispose)
        return;
      CleanCurrentData();
    }
    // With the providers now null, the worker's ProcessAdjustments takes the reset branch and
    // raises SessionChanged with null if a session was active.
    ParametersChanged(_decodedParamsSelector.DecodedParams);
  }

  public async Task<Tuple<Bitmap, DateTime>> GetFrameAsync(IFrameTransformerPipeline transformerPipeline)
  {
    OriginalSizeBitmapProvider bitmapProvider;
    lock (_locker)
    {
      // Each call replaces and disposes the previous copier, so only the latest request keeps one.
      _rawFramesPreviewCopier?.Dispose();
      // The copier gets the current frame size, the active settings and CreateRawFramesDecoder as
      // its way to build a decoder from the current providers.
      _rawFramesPreviewCopier =
        new OriginalSizeBitmapProvider(FrameSize, _parametersFoDecodeCopiedRawFrames, CreateRawFramesDecoder, transformerPipeline);
      bitmapProvider = _rawFramesPreviewCopier;
    }
    // Awaited outside the lock so decoding callbacks can take _locker meanwhile.
    return await bitmapProvider.GetBitmapWithTimeAsync();
  }

  private void CleanCurrentData()
  {
    CleanDecoders();
    _decodedVideoProvider = null;
    _rawFramesProvider = null;
    _additionalDecodingInfo = null;
    _optimalDecodedVideoCalculator = null;
    _decodedParamsSelector.DetachDecoder();
  }

  /// <summary>
  /// Both handlers are removed from each decoder because a decoder carries RaisePreviewAndSaveFrame
  /// while pending and CopyToPreviewAndRaiseDecoding once active.
  /// </summary>
  private void CleanDecoders()
  {
    if (_decoderForCopedRawFramesForPreview != null)
    {
      _decoderForCopedRawFramesForPreview.FrameDecoded -= RaisePreviewAndSaveFrame;
      _decoderForCopedRawFramesForPreview.FrameDecoded -= CopyToPreviewAndRaiseDecoding;
      _decoderForCopedRawFramesForPreview.Dispose();
      _decoderForCopedRawFramesForPreview = null;
    }
    _parametersFoDecodeCopiedRawFramesForPreview = null;
    if (_decoderForCopedRawFrames != null)
    {
      _decoderForCopedRawFrames.FrameDecoded -= RaisePreviewAndSaveFrame;
      _decoderForCopedRawFrames.FrameDecoded -= CopyToPreviewAndRaiseDecoding;
      _decoderForCopedRawFrames.Dispose();
      _decoderForCopedRawFrames = null;
    }
    _rawFramesPreviewCopier?.Dispose();
  }

  /// <summary>
  /// Only records the value; if a worker is already running it picks the new value up on its next
  /// comparison.
  /// </summary>
  private void ParametersChanged(DecodingSettings parameters)
  {
    lock (_locker)
    {
      _parametersForLastAdjustments = parameters;
      if (_worker != null)
        return;
      _worker = Task.Run(() => ExecuteOptimalCalculator());
    }
  }

  private async Task ExecuteOptimalCalculator()
  {
    try
    {
      // The settings must stay equal across one delay, so a burst of changes yields one rebuild: A
      // at 0 ms and B at 10 ms give a snapshot of B at 16 ms, still B at 32 ms, then one apply.
      int delay = 16;
      await Task.Delay(delay).ConfigureAwait(false);

      DecodingSettings parameters;
      while (true)
      {
        DecodingSettings lastParameters;
        lock (_locker)
        {
          if (_dispose)
            return;
          lastParameters = _parametersForLastAdjustments;
        }

        await Task.Delay(delay).ConfigureAwait(false);

        lock (_locker)
        {
          parameters = _parametersForLastAdjustments;
          if (_dispose)
            return;
          // Reference-equal nulls count as settled; otherwise DecodingSettings.Equals decides.
          if (parameters == null ? lastParameters == null : parameters.Equals(lastParameters))
          {
            // Cleared inside the lock before applying, so a change arriving during
            // ProcessAdjustments starts a fresh worker instead of being lost.
            _worker = null;
            break;
          }
        }
      }

      if (!ProcessAdjustments(parameters))
      {
        lock (_locker)
        {
          ParametersChanged(_parametersForLastAdjustments);
        }
      }
    }
    catch (Exception exception)
    {
      LogHost.LogException(exception, "Error using parameters in OptimalDecodedVideoCeiver");
    }
  }

  /// <summary>
  /// Builds a decoder for the given settings and either activates it or parks it as pending; raises
  /// SessionChanged from the finally block after the lock is released.
  /// </summary>
  private bool ProcessAdjustments(DecodingSettings parameters)
  {
    bool raisedEvent = false;
    DecodingSettings newWorkingParameters = null;
    try
    {
      lock (_locker)
      {
        if (_dispose) return true;

        if (_decodedVideoProvider == null
            || _optimalDecodedVideoCalculator == null
            || parameters == null
           ) //вызванно остановкой просмотра или размер не вызначен..
        {
          // SessionChanged with null is raised only when a session existed, so repeated stops stay
          // silent.
          var raiseReset = _parametersFoDecodeCopiedRawFrames != null;
          CleanDecoders();
          _parametersFoDecodeCopiedRawFrames = null;
          if (raiseReset)
            raisedEvent = true;
          return true;
        }

        // An older pending decoder that never produced a frame is discarded in favour of the newer
        // settings.
        if (_decoderForCopedRawFramesForPreview != null)
        {
          _decoderForCopedRawFramesForPreview.FrameDecoded -= RaisePreviewAndSaveFrame;
          _decoderForCopedRawFramesForPreview?.Dispose();
          _decoderForCopedRawFramesForPreview = null;
        }

        var newDecoder = CreateRawFramesDecoder(parameters);

        // With no active decoder there is nothing on screen to keep, so the new one becomes active
        // immediately.
        if (_decoderForCopedRawFrames == null)
        {
          _parametersFoDecodeCopiedRawFrames = parameters;
          _decoderForCopedRawFrames = newDecoder;
          // Removing before adding keeps exactly one subscription of the handler.
          _decoderForCopedRawFrames.FrameDecoded -= CopyToPreviewAndRaiseDecoding;
          _decoderForCopedRawFrames.FrameDecoded += CopyToPreviewAndRaiseDecoding;
          // сообщаем что стартовал просмотр и сообщаем о текущиих параметрах
          raisedEvent = true;
          newWorkingParameters = _parametersFoDecodeCopiedRawFrames;
        }
        else
        {
          // Otherwise the active decoder keeps forwarding frames while this one warms up.
          _parametersFoDecodeCopiedRawFramesForPreview = parameters;
          _decoderForCopedRawFramesForPreview = newDecoder;
          _decoderForCopedRawFramesForPreview.FrameDecoded -= RaisePreviewAndSaveFrame;
          _decoderForCopedRawFramesForPreview.FrameDecoded += RaisePreviewAndSaveFrame;
        }
        return true;
      }
    }
    finally
    {
      if (raisedEvent)
        SessionChanged?.Invoke(newWorkingParameters);
    }
  }

  /// <summary>
  /// GPU or shared-memory distributor is picked by UseGpuDecoding; both get the same source, size,
  /// stream type, extra info and scale quality, with rotation fixed to none.
  /// </summary>
  private IDecodedVideoDistributor<IFrameReference> CreateRawFramesDecoder(DecodingSettings parameters)
  {
    IDecodedVideoDistributor<IFrameReference> newDecoder;
    if (parameters.UseGpuDecoding)
    {
      newDecoder = _decodedVideoProvider.CreateGpuVideoDistributor(_rawFramesProvider, parameters.RenderSize, parameters.StreamType, Config.RotationModes.Non,
        _additionalDecodingInfo, parameters.ScaleQuality);
    }
    else
    {
      newDecoder = _decodedVideoProvider.CreateSharedMemoryVideoDistributor(_rawFramesProvider, parameters.RenderSize, parameters.StreamType,
        Config.RotationModes.Non, _additionalDecodingInfo, parameters.ScaleQuality);
    }

    return newDecoder;
  }

  /// <summary>
  /// Fires from the pending decoder; its first successful frame promotes it to active.
  /// </summary>
  private void RaisePreviewAndSaveFrame(DecodedFrameStatus status, IFrameReference frame)
  {
    // Failed decodes from the pending decoder are dropped and promotion waits for a good frame.
    if (status != DecodedFrameStatus.SuccesDecoded) return;
    DecodingSettings newValidParameters;
    lock (_locker)
    {
      if (_dispose)
        return;
      if (_decoderForCopedRawFramesForPreview == null) // может появиться после блокировки
        return;
      // Swapping handlers makes later frames from this decoder flow through the normal forwarding
      // path.
      _decoderForCopedRawFramesForPreview.FrameDecoded -= RaisePreviewAndSaveFrame;
      _decoderForCopedRawFramesForPreview.FrameDecoded -= CopyToPreviewAndRaiseDecoding;
      _decoderForCopedRawFramesForPreview.FrameDecoded += CopyToPreviewAndRaiseDecoding;
      // The old active decoder is disposed only now, after its replacement has proven it can
      // decode.
      _decoderForCopedRawFrames?.Dispose();
      _decoderForCopedRawFrames = _decoderForCopedRawFramesForPreview;
      _parametersFoDecodeCopiedRawFrames = _parametersFoDecodeCopiedRawFramesForPreview;
      _decoderForCopedRawFramesForPreview = null;
      _parametersFoDecodeCopiedRawFramesForPreview = null;
      newValidParameters = _parametersFoDecodeCopiedRawFrames;
    }
    // Listeners learn the new settings before receiving the first frame decoded with them.
    SessionChanged?.Invoke(newValidParameters);
    RaiseDecodingFinish(status, frame);
  }

  /// <summary>
  /// Handler for the active decoder; every status, failures included, is forwarded.
  /// </summary>
  private void CopyToPreviewAndRaiseDecoding(DecodedFrameStatus status, IFrameReference frame)
  {
    RaiseDecodingFinish(status, frame);
  }

  private void RaiseDecodingFinish(DecodedFrameStatus status, IFrameReference frame)
  {
    // FrameSize is updated on every non-null frame from the frame's Width and Height; it
    // stays Int32Size.Empty until the first frame.
    if (frame != null)
      FrameSize = new Int32Size(((IVideoFrame) frame).Width, ((IVideoFrame) frame).Height);
    FrameDecoded?.Invoke(status, frame);
  }
}
