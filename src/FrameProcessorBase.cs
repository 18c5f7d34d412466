/*
 * Buffers incoming analysis frames in a bounded queue and processes them one at a time on a
 * background task. Submit drops frames that arrive sooner than MinFrameInterval after the last
 * accepted frame, keeps its own reference copy of each accepted frame, and evicts the oldest frame
 * when the queue is full. TryDispatch starts a task for the oldest queued frame, but only once the
 * previous task has finished. The task unpacks a full color or gray frame, converts the pixel
 * format if needed, calls the derived ProcessFrame, logs any exception and disposes the frame
 * reference.
 */
using System;
using Gardalor;
using Gardalor.Analysis;

internal abstract class FrameProcessorBase
{
    private readonly int _requestedFrameQueueLength;
    private readonly System.Collections.Generic.Queue<DataReference<AnalysisFrame>> _frameQueue;
    private readonly bool _needFullColorFrame;
    private readonly VAPixelFormat _requestedPixelFormat;
    private DateTime _lastProcessedFrameTimestamp;
    private TimeSpan _currentMinFrameInterval;
    private volatile System.Threading.Tasks.Task _frameProcessingTask;
    /// <summary>
    /// Starts true so the first TryDispatch can start a task. It is cleared before a task starts
    /// and set again only at the end of ProcessQueuedFrame, which keeps processing to one frame at
    /// a time.
    /// </summary>
    private volatile bool _isProcessingCompleted;

    protected abstract void ProcessFrame(ImageData image, MotionMap motionMap, BackgroundImage backgroundImage);

    protected abstract TimeSpan MinFrameInterval { get; }

    protected FrameProcessorBase(int requestedFrameQueueLength, bool needFullColorFrame, VAPixelFormat requestedPixelFormat)
    {
        _requestedFrameQueueLength = requestedFrameQueueLength;
        _needFullColorFrame = needFullColorFrame;
        _requestedPixelFormat = requestedPixelFormat;
        _isProcessingCompleted = true;
        // MinValue lets the first submitted frame pass the interval check for any non-negative
        // interval.
        _lastProcessedFrameTimestamp = DateTime.MinValue;
        _frameQueue = new System.Collections.Generic.Queue<DataReference<AnalysisFrame>>(_requestedFrameQueueLength);
    }

    public System.Threading.Tasks.Task CurrentTask { get { return _frameProcessingTask; } }

    public bool TryDispatch()
    {
        if (!_isProcessingCompleted)
            return false;

        DataReference<AnalysisFrame> frameRef;
        lock (_frameQueue)
        {
            if (_frameQueue.Count <= 0)
            {
                return false;
            }

            frameRef = _frameQueue.Dequeue();
        } // lock(FrameQueue)

        // The flag is cleared before Start. Otherwise the task could finish and set it to true
        // first, and this line would then leave it false, so nothing would ever dispatch again.
        _isProcessingCompleted = false;
        var task = new System.Threading.Tasks.Task(ProcessQueuedFrame, frameRef);
        _frameProcessingTask = task;
        task.Start();

        return true;
    }

    public void Submit(DataReference<AnalysisFrame> dataRef)
    {
        var timestamp = dataRef.GetData().FrameTimestampUtc;
        if (!IsCurrentFrameTimestampNewer(timestamp))
        {
            return;
        }

        // The timestamp is recorded when a frame is accepted, not when it is processed. With a 200
        // ms interval and frames at 0, 100 and 200 ms, the frames at 0 and 200 ms are accepted and
        // the 100 ms frame is dropped.
        _lastProcessedFrameTimestamp = timestamp;

        // The queue holds its own referenced copy. Each copy is disposed either on eviction or
        // after processing.
        var newDataRef = (DataReference<AnalysisFrame>)dataRef.CreateReferencedCopy();
        lock (_frameQueue)
        {
            // Example: a queue of length 2 holds A and B. Submitting C dequeues and disposes A,
            // which leaves B and C.
            if (_frameQueue.Count >= _requestedFrameQueueLength)
            {
                var d = _frameQueue.Dequeue();
                _frameQueue.Enqueue(newDataRef);
                d.Dispose();
                return;   
            }
            
            _frameQueue.Enqueue(newDataRef);
        }
    }

    private static ImageData ConvertImagePixelFormat(ImageData originalImage, McPixelFormats originalPixelFormat, VAPixelFormat requestedPixelFormat)
    {
        // When the Default bit is set it overrides any other bits, and the unpacked image is
        // returned unchanged.
        if ((requestedPixelFormat & VAPixelFormat.Default) != 0)
        {
            return originalImage;
        }

        byte[] dstData = null;
        int dstStride = 0;

        var srcData = originalImage.Data;
        int width = originalImage.Width;
        int height = originalImage.Height;
        int srcStride = originalImage.Stride;
        // Bytes per source pixel: 8 bits gives 1 and 32 bits gives 4.
        int srcPixelSize = PixelFormatExtensions.ToBitsPerPixel(originalPixelFormat) / 8;
        int dstBitsPerPixel = originalImage.BitsPerPixel;

        // Only BGR without Default gets here. The buffer is allocated with 24 bits per pixel, as the
        // image reports.
        if ((requestedPixelFormat & (VAPixelFormat.Default | VAPixelFormat.BGR)) == VAPixelFormat.BGR)
        {
            var dstImage = PixelBufferFactory.CreateImageInfo(width, height, 24);
            dstData = dstImage.Data;
            dstStride = dstImage.Stride;
            dstBitsPerPixel = 24;

            PixelConverter.FlipGray08ToBGR(srcData, dstData, width, height, srcPixelSize, srcStride, dstStride);
        }
        else if ((requestedPixelFormat & VAPixelFormat.Gray08) != 0)
        {
            var dstImage = PixelBufferFactory.CreateImageInfo(width, height, 8);
            dstData = dstImage.Data;
            dstStride = dstImage.Stride;
            dstBitsPerPixel = 8;

            PixelConverter.FlipGray08(srcData, dstData, width, height, srcPixelSize, srcStride, dstStride);
        }

        return new ImageData(originalImage.Width, originalImage.Height, dstData, originalImage.Timestamp, dstBitsPerPixel, dstStride);
    }

    private bool IsCurrentFrameTimestampNewer(DateTime currentTimestamp)
    {
        // MinFrameInterval is read again on every submit, so a changed value applies from the next
        // frame.
        _currentMinFrameInterval = MinFrameInterval;
        return (currentTimestamp - _lastProcessedFrameTimestamp) >= _currentMinFrameInterval;
    }

    private void ProcessQueuedFrame(object state)
    {
        var dataRef = (DataReference<AnalysisFrame>)state;
        var data = dataRef.GetData();

        ImageData imageResult;

        try
        {
            var motionMap = data.CameraMotionMap;
            var backgroundImage = data.Background;

            if (_needFullColorFrame)
            {
                imageResult = data.UnpackFullColorFrame();
            }
            else
            {
                var image = data.UnpackGray08Frame();
                // A null gray frame skips processing, but the reference is still disposed in
                // finally.
                imageResult = image == null ? null : ConvertImagePixelFormat(image, data.Gray08FramePixelFormat, _requestedPixelFormat);
            }

            if (imageResult != null)
            {
                // The frame id is copied even when the conversion returned the original image
                // object.
                imageResult.FrameId = data.FrameId;
                ProcessFrame(imageResult, motionMap, backgroundImage);
            }
        }
        catch (Exception ex)
        {
            ErrorLogger.Exception(ex, "Исключение в аналитике");
        }
        finally
        {
            dataRef.Dispose();
        }

        // The task field is cleared before the completion flag is set, so TryDispatch sees the
        // task as finished only after CurrentTask is null.
        _frameProcessingTask = null;
        _isProcessingCompleted = true;
    }
}
