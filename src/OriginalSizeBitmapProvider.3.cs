/*
 * Produces a one-time bitmap of a single decoded frame at roundSize. It uses a distributor built
 * by the factory from render options copied from defaultParams. GetBitmapWithTimeAsync creates a
 * fresh receiver and waits up to 15 seconds for OnFrameDecoded, which converts the first pixel
 * frame and signals the event, and then returns the bitmap with its timestamp. The lock keeps
 * receiver creation and release in step between the caller, the decode callback and Dispose.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

using Gardalor;
using Gardalor.DecodingProviding;
using Gardalor.DecodingSystem;
using Gardalor.Util;

internal class OriginalSizeBitmapProvider : IDisposable
{
    private readonly RenderOptions _renderOptions;

    private readonly Func<RenderOptions, IDecodedVideoDistributor<IMediaFrame>> _receiverFactory;
    private IDecodedVideoDistributor<IMediaFrame> _receiver;

    private Tuple<Bitmap, DateTime> _result;
    private readonly object _lock = new object();
    private readonly ManualResetEvent _frameReceivedEvent = new ManualResetEvent(false);
    private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

    public OriginalSizeBitmapProvider(Int32Size roundSize, RenderOptions defaultParams,
        Func<RenderOptions, IDecodedVideoDistributor<IMediaFrame>> receiverFactory)
    {
        _receiverFactory = receiverFactory;

        // Если второстепенный поток декодирования не работает, то мы не можем использовать его для одноразового декодирования
        if (defaultParams == null || roundSize == Int32Size.Empty)
            throw new OptimalDecodedVideoReceiverException($@"OriginalSizeBitmapProvider: не было отрисовано ни одного кадра.");

        // Because GPU decoding is rejected here, the options built below always have
        // UseGpuDecoding set to false.
        if (defaultParams.UseGpuDecoding)
            throw new OptimalDecodedVideoReceiverException($@"OriginalSizeBitmapProvider: обнаружено использование на видеокарте.");

        // Only the size is replaced by roundSize; all other options are copied from defaultParams.
        _renderOptions =
            new RenderOptions(roundSize, defaultParams.StreamType, defaultParams.RotationMode, defaultParams.ScaleQuality, defaultParams.UseGpuDecoding);
    }

    /// <summary>
    /// Получить полученное изображение в оригинальном разрешении
    /// </summary>
    /// <returns>Изображение</returns>
    public async Task<Tuple<Bitmap, DateTime>> GetBitmapWithTimeAsync()
    {
        lock (_lock)
        {
            // Any receiver and result left by an earlier call are dropped, and the event is reset
            // so an old signal cannot end this wait.
            ReleaseReceiver();
            _frameReceivedEvent.Reset();

            _receiver = _receiverFactory(_renderOptions);
            _receiver.FrameDecoded += OnFrameDecoded;
        }

        // Dispose cancels this token, which ends a wait that is still pending.
        if ((await _frameReceivedEvent.WaitOneAsync(15_000, _cancellationTokenSource.Token)) == false)
            throw new TimeoutException("GetBitmapWithTimeAsync");

        var res = _result;
        // Null here means the bitmap conversion threw, because the event is still set in the
        // finally block.
        if (res == null)
            throw new OptimalDecodedVideoReceiverException($@"GetBitmapWithTimeAsync: не удалось прочитать кадр.");

        return res;
    }

    private void OnFrameDecoded(DecodedFrameStatus status, IMediaFrame decodedFrame)
    {
        // Frames that are not pixel frames are ignored, and the receiver keeps running.
        if (!(decodedFrame is IPixelFrame frame))
            return;

        // The receiver is released before the conversion, so only this first pixel frame is used.
        // That release also clears _result, which is then set below.
        lock (_lock)
            ReleaseReceiver();

        try
        {
            var bitmap = frame.ToBitmap();
            _result = new Tuple<Bitmap, DateTime>(bitmap, frame.Timestamp);
        }
        finally
        {
            // Set even on failure, so the waiting caller wakes at once instead of waiting for the
            // timeout.
            _frameReceivedEvent.Set();
        }
    }

    private void ReleaseReceiver()
    {
        if (_receiver != null)
        {
            _receiver.FrameDecoded -= OnFrameDecoded;
            _receiver?.Dispose();
            _receiver = null;
        }

        // The result is cleared along with the receiver, so a stale frame is never returned.
        _result = null;
    }

    public void Dispose()
    {
        // Выполняем совместно с разрегистрацией из OnFrameDecoded.
        lock (_lock)
        {
            ReleaseReceiver();
        }

        _frameReceivedEvent.Close();
        _cancellationTokenSource.Cancel();
    }
}
