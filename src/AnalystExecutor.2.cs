/*
 * Runs one analyst on frames from the dispatcher, with at most one task at a time. Enqueue, called
 * on the dispatching thread, drops frames that arrive sooner than the analyst's minimum interval
 * after the last accepted one, and keeps a queue of up to three frame references, discarding the
 * oldest. TryStartNext, called from the dispatcher's loop, takes the next frame and starts a task.
 * ProcessData picks or converts the image, runs the analyst, releases the frame and re-enables
 * scheduling.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Analysis;

public class AnalystExecutor
{
    #region Public constructions
    public AnalystExecutor(VideoAnalyst analyst)
    {
        _analyst = analyst;
        _minTimeBetweenFrames = _analyst.MinTimeBetweenFrames;
    }
    #endregion

    #region Public properties
    public Task CurrentTask
    {
        get
        {
            return _task;
        }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Queue capacity plus the one frame being analysed; the dispatcher sizes its pool from this.
    /// </summary>
    public static int JobsPerExecutor() { return _framesPoolSize + 1; }

    internal void Enqueue(DataReference<FrameJob> frame)
    {
        DateTime frameTime = frame.GetData().Timestamp;
        // With a 200 ms minimum and the last frame at 10:00:00.000, a frame at .150 is skipped and
        // one at .200 is accepted; the initial DateTime.MinValue lets the first frame through.
        if (NeedToSetFrame(frameTime))
        {
            _lastFrameTime = frameTime;
            DataReference<FrameJob> impFrame = (DataReference<FrameJob>)frame.CreateReferencedCopy();
            lock (_frames)
            {
                // When the queue is full, the oldest reference is replaced and released after the
                // new one is queued.
                if (_frames.Count >= _framesPoolSize)
                {
                    DataReference<FrameJob> frameToDispose = _frames.Dequeue();
                    _frames.Enqueue(impFrame);

                    frameToDispose.Dispose();
                }
                else
                {
                    _frames.Enqueue(impFrame);
                }
            }
        }
    }

    public bool TryStartNext()
    {
        // Returns false while a task still runs, so the analyst never sees two frames at once.
        if (!_canSetNewTask)
        {
            return false;
        }

        DataReference<FrameJob> frame;

        lock (_frames)
        {
            if (_frames.Count > 0)
            {
                frame = _frames.Dequeue();
            }
            else
            {
                return false;
            }
        }

        // Cleared before the task starts; only ProcessData sets it again.
        _canSetNewTask = false;

        _task = new Task(ProcessData, frame);
        _task.Start();
        return true;
    }
    #endregion

    #region Private methodds
    private bool NeedToSetFrame(DateTime frameTime)
    {
        if ((frameTime - _lastFrameTime) < _minTimeBetweenFrames)
        {
            return false;
        }

        return true;
    }

    private void ProcessData(object obj)
    {
        DataReference<FrameJob> framePostAlgo = (DataReference<FrameJob>)obj;
        FrameJob job = framePostAlgo.GetData();

        try
        {
            MotionMap map = job.Motion;
            BackgroundImage background = job.Background;

            ImageData rectImgData = null;
            // Analysts that take partly decoded frames read the decoded frame directly; others get
            // the real-time image converted to their format, and nothing is analysed when that
            // image is absent.
            if (_analyst.SupportsPartlyDecodedFrames)
            {
                rectImgData = job.GetPartialImage();
            }
            else
            {
                ImageData imgData = job.GetDecodedImage();
                if (imgData != null)
                {
                    rectImgData = CreateRectImgData(imgData, job.PixelFormat, _analyst.PixelFormat);
                }

            }

            if (rectImgData != null)
            {
                _analyst.Process(rectImgData, map, background);
            }
        }
        catch (Exception e)
        {
            ErrorLogger.Error(e, "Исключение в аналитике");
        }
        finally
        {
            // Releases this executor's reference whether analysis succeeded or threw.
            framePostAlgo.Dispose();
        }

        // _task is cleared before the flag is set, so a task that TryStartNext starts right
        // afterwards is not overwritten with null.
        _task = null;
        _canSetNewTask = true;
    }

    private ImageData CreateRectImgData(ImageData imgDataFull, McPixelFormats formatFull, VAPixelFormat format)
    {
        // With bit 0 of the analyst format set, the full image is returned unchanged.
        if (((int)format & 1) != 0)
        {
            return imgDataFull;
        }

        byte[] data = null;
        int outStride = 0;

        ImageData outData = new ImageData();
        byte[] inData = imgDataFull.Data;
        int width = imgDataFull.Size.Width;
        int height = imgDataFull.Size.Height;
        int inStride = imgDataFull.Stride;
        int inPixelSize = PixelFormatHelper.GetPixelsBitSize(formatFull) / 8;
        int bitPerPixel = imgDataFull.BitsPerPixel;

        // Bit 1 with bit 0 clear gives a 24-bit three-channel copy; otherwise bit 2 gives an 8-bit
        // single channel. With neither bit set, the result has no data, zero stride and the source
        // bit depth.
        if (((int)format & 3) == 2)
        {
            ConvertedBuffer layerData = FrameDataHelper.CalculateLayeRatio(width, height, 32);
            data = layerData.Buffer;
            outStride = layerData.Stride;
            bitPerPixel = 24;
            PixelConverter.RecalculateLayersIntersectionRgb(inData, data, width, height, inPixelSize, inStride, outStride);
        }
        else if (((int)format & 4) != 0)
        {
            ConvertedBuffer layerData = FrameDataHelper.CalculateLayeRatio(width, height, 8);
            data = layerData.Buffer;
            outStride = layerData.Stride;
            bitPerPixel = 8;
            PixelConverter.RecalculateSingleChanneFromRgb(inData, data, width, height, inPixelSize, inStride, outStride);
        }

        outData.BitsPerPixel = bitPerPixel;
        outData.Size = imgDataFull.Size;
        outData.Timestamp = imgDataFull.Timestamp;
        outData.Data = data;
        outData.Stride = outStride;

        return outData;
    }
    #endregion

    #region Private constants
    private const int _framesPoolSize = 3;
    #endregion

    #region Private fields
    private readonly VideoAnalyst _analyst;

    private readonly Queue<DataReference<FrameJob>> _frames = new Queue<DataReference<FrameJob>>(_framesPoolSize);

    private readonly TimeSpan _minTimeBetweenFrames;

    private volatile Task _task;

    private volatile bool _canSetNewTask = true;

    private DateTime _lastFrameTime = DateTime.MinValue;
    #endregion
}
