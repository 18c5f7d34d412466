/*
 * Runs one video analyst over the frames handed to it, one frame at a time on a task. Process
 * throttles incoming frames by their timestamps and queues referenced copies, dropping the oldest
 * when three are already waiting. TryStartNext, driven by the scheduler loop, dequeues one copy
 * and starts ProcessFrame. ProcessFrame converts the image if needed, feeds the analyst, then
 * releases the copy and marks the executor idle.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Media.Vfw.Image;
using System.Threading.Tasks;

public class AnalystExecutor
{
    private readonly VideoAnalyst _analyst;
    private readonly TimeSpan _minTimeBetweenFrames;
    private volatile Task _task;

    /// <summary>
    /// Holds at most MaxQueueLength referenced copies; each is disposed either when it is dropped
    /// or after it is processed.
    /// </summary>
    private readonly Queue<DataReference<AnalysisFrame>> _queue = new Queue<DataReference<AnalysisFrame>>(MaxQueueLength);
    private const int MaxQueueLength = 3;
    private IBytesMemoryManager _memoryManager;
    private volatile bool _isIdle = true;

    public Task CurrentTask { get { return _task; } }

    public AnalystExecutor(VideoAnalyst analyst)
    {
        _analyst = analyst;
        _minTimeBetweenFrames = _analyst.MinTimeBetweenFrames;
    }

    private DateTime _lastFrameTime = DateTime.MinValue;
    
    /// <summary>
    /// One frame in processing plus a full queue of three, so each executor can pin four frames at
    /// once.
    /// </summary>
    public static int GetFramesCount()
    {
        return MaxQueueLength + 1;
    }

    public bool TryStartNext()
    {
        // Only one frame runs at a time; a busy executor leaves its queue untouched.
        if (!_isIdle)
            return false;

        DataReference<AnalysisFrame> data;
        lock (_queue)
        {
            if (_queue.Count <= 0)
                return false;
            data = _queue.Dequeue();
        }

        _isIdle = false;

        var task = new Task(ProcessFrame, data);
        _task = task;
        task.Start();
        return true;
    }

    internal void Process(DataReference<AnalysisFrame> data)
    {
        DateTime currentTime = data.GetData().Timestamp;
        // The first frame always passes because _lastFrameTime starts at DateTime.MinValue; a
        // skipped frame does not move _lastFrameTime.
        if (IsTimeToProcess(currentTime))
        {
            _lastFrameTime = currentTime;
            DataReference<AnalysisFrame> copy = (DataReference<AnalysisFrame>)data.CreateReferencedCopy();

            lock (_queue)
            {
                // With three copies queued, the oldest is dropped and disposed so the newest
                // frames are the ones analysed.
                if (_queue.Count >= MaxQueueLength)
                {
                    var dataReference = _queue.Dequeue();
                    _queue.Enqueue(copy);
                    dataReference.Dispose();
                    return;
                }
                _queue.Enqueue(copy);
            }
        }
    }

    private bool IsTimeToProcess(DateTime currentTime)
    {
        if (currentTime - _lastFrameTime < _minTimeBetweenFrames)
            return false;
        return true;
    }

    private void ProcessFrame(object state)
    {
        DataReference<AnalysisFrame> dataReference = (DataReference<AnalysisFrame>)state;
        AnalysisFrame data = dataReference.GetData();
        try
        {
            MotionMap motionMap = data.Map;
            BackgroundImage backgroundImage = data.Background;

            ImageData image = null;
            // Analysts that take partly decoded frames get the encoded image; others get the
            // decoded image converted to their format, and nothing runs when there is no decoded
            // image.
            if (_analyst.SupportsPartlyDecodedFrames)
                image = data.GetImage();
            else
            {
                ImageData rgbImage = data.GetRgbImage();
                if (rgbImage != null)
                    image = ConvertImage(rgbImage, data.RgbPixelFormat, _analyst.PixelFormat);
            }

            if (image != null)
                _analyst.Process(image, motionMap, backgroundImage);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Исключение в аналитике");
        }
        finally
        {
            dataReference.Dispose();
        }
        // _task is cleared before _isIdle is set, so a task started by the next TryStartNext is
        // not overwritten with null.
        _task = null;
        _isIdle = true;
    }

    private static ImageData ConvertImage(ImageData image, McPixelFormats pixelFormat, Gardalor.Analysis.VAPixelFormat newPixelFormat)
    {
        // Any target that includes RGB24 gets the source image unchanged.
        if ((newPixelFormat & VAPixelFormat.Format_RGB24) != 0)
            return image;

        byte[] data = null;
        int stride = 0;
        var imageData = image.Data;
        var width = image.Width;
        var height = image.Height;
        var sImageLineLength = image.Stride;
        // For example, a 32-bit source format gives four bytes per source pixel.
        var bytesPerPixel = pixelFormat.GetBitsPerPixel() / 8;
        int bitsPerPixel = image.BitsPerPixel;

        // A Grey8 request takes this branch and produces 24-bit output in a 24-bit buffer.
        if ((newPixelFormat & VAPixelFormat.Format_Grey8) == VAPixelFormat.Format_Grey8)
        {
            var converter = ChartRenderer.CreateBuffer(width, height, 24);
            data = converter.Data;
            stride = converter.Stride;
            bitsPerPixel = 24;
            PixelConverter.ConvertBGRAToRgb24(imageData, data, width, height, bytesPerPixel, sImageLineLength, stride);
        }
        else if ((newPixelFormat & VAPixelFormat.Format_Y800) != 0)
        {
            var converter = ChartRenderer.CreateBuffer(width, height, 8);
            data = converter.Data;
            stride = converter.Stride;
            bitsPerPixel = 8;
            PixelConverter.Convert8BGRAToY800(imageData, data, width, height, bytesPerPixel, sImageLineLength, stride);
        }

        return new ImageData(image.Width, image.Height, data, image.Timestamp, bitsPerPixel, stride);
    }
}
