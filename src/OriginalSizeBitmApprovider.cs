/*
 * Decodes a single frame at the stream's original size and returns it as a Bitmap together with
 * its timestamp. Each GetBitmapWithTimeAsync call builds a fresh transformer from the factory and
 * waits on a reset event. The FrameDecoded handler tears that transformer down after the first
 * decoded video frame, converts the frame, stores the result and signals the event. The
 * transformer and the cached result are shared state guarded by one lock.
 */
using Gardalor;
using Gardalor.DecodingProviding;
using Gardalor.DecodingSystem;
using Gardalor.Util;
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

internal class OriginalSizeBitmapProvider : IDisposable
{
    public async Task<Tuple<Bitmap, DateTime>> GetBitmapWithTimeAsync()
    {
        // Disposing first also clears any earlier result. The event is reset before subscribing,
        // so a signal left from a previous call cannot end this wait early.
        lock (_cameraStreamDescriptionLocker)
        {
            DisposeTransofrmer();
            _frameBitmTaskWaiter.Reset();
            _transformer = _oneAtATimeTransformerFactory(_cameraStreamDescription);
            _transformer.FrameDecoded += GetNextCompletedFrame;
        }

        // Waits up to 15 seconds, and a false result becomes a TimeoutException. A null result
        // after the wait means the handler signaled without storing a frame.
        if (!await _frameBitmTaskWaiter.WaitOneAsync(15000, _timeGE.Token))
            throw new TimeoutException(nameof(GetBitmapWithTimeAsync));
        var res = _cachedFrameBit;
        if (res == null)
            throw new OptimalDecodedVideoReceiverException(nameof(GetBitmapWithTimeAsync) + ": Failed to read the frame.");
        return res;
    }

    private void GetNextCompletedFrame(DecodedFrameStatus status, IFrameReference frameReference)
    {
        IDecodedVideoFrame msg = frameReference as IDecodedVideoFrame;
        if (msg == null)
            return;
        // Detaching stops further frames from reaching this handler. It must come before the
        // assignment below, because DisposeTransofrmer sets _cachedFrameBit to null.
        lock (_cameraStreamDescriptionLocker)
            DisposeTransofrmer();
        try
        {
            using (IDecodedVideoFrame frame = msg.Clone2())
            using (IDecodedVideoFrame frameBitm = (IDecodedVideoFrame)_pixelConverter.TryTransformFrame(frame))
            {
                Bitmap bitmap = frameBitm.GetBitmap();
                _cachedFrameBit = new Tuple<Bitmap, DateTime>(bitmap, ((IEncodedFrame)msg).TimeStamp);
            }
        }
        finally
        {
            // Signaled in finally so the waiting call always wakes, and it then sees null if the
            // conversion threw.
            _frameBitmTaskWaiter.Set();
        }
    }

    private void DisposeTransofrmer()
    {
        if (_transformer != null)
        {
            _transformer.FrameDecoded -= GetNextCompletedFrame;
            _transformer?.Dispose();
            _transformer = null;
        }
        _cachedFrameBit = null;
    }

    private readonly DecodingSettings _cameraStreamDescription;
    private readonly IFrameTransformerPipeline _pixelConverter;
    private readonly Func<DecodingSettings, IDecodedVideoDistributor<IFrameReference>> _oneAtATimeTransformerFactory;
    private IDecodedVideoDistributor<IFrameReference> _transformer;
    private Tuple<Bitmap, DateTime> _cachedFrameBit;

    private readonly object _cameraStreamDescriptionLocker = new object();

    private readonly ManualResetEvent _frameBitmTaskWaiter = new ManualResetEvent(false);

    private readonly CancellationTokenSource _timeGE = new CancellationTokenSource();

    public OriginalSizeBitmapProvider(Int32Size firsDecodingFromatSize, DecodingSettings cameraStreamDescription,
        Func<DecodingSettings, IDecodedVideoDistributor<IFrameReference>> transformerFactory
        , IFrameTransformerPipeline pixelConverter)
    {
        _oneAtATimeTransformerFactory = transformerFactory;
        _pixelConverter = pixelConverter;
        if (cameraStreamDescription == null || firsDecodingFromatSize == Int32Size.Empty)
            throw new OptimalDecodedVideoReceiverException("OriginalSizeBitmApprovider: Not a single frame was drawn.");

        if (cameraStreamDescription.UseGpuDecoding)
            throw new OptimalDecodedVideoReceiverException("ORIGINALSIZEBITMAPPROVIDER: Uses on the video card detected.");
        // The stored settings copy the given stream's options but replace its size with
        // firsDecodingFromatSize.
        _cameraStreamDescription = new DecodingSettings(firsDecodingFromatSize, cameraStreamDescription.StreamType, cameraStreamDescription.RotationMode, cameraStreamDescription.ScaleQuality, cameraStreamDescription.UseGpuDecoding);
    }

    public void Dispose()
    {
        lock (_cameraStreamDescriptionLocker)
            DisposeTransofrmer();
        _frameBitmTaskWaiter.Close();
        // Cancels the token passed to any pending wait in GetBitmapWithTimeAsync.
        _timeGE.Cancel();
    }
}
