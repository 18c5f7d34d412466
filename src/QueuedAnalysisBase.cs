/*
 * Throttles incoming motion-analysis frames and analyses them one at a time on a background task,
 * keeping only the newest pending frame. QueueFrame drops frames that arrive sooner than
 * MinFrameInterval after the last accepted one. It stores a referenced copy under a lock and
 * disposes any pending frame that was never processed. A caller must then invoke
 * TryStartProcessing, which, when idle, takes the pending frame and starts a task. That task picks
 * the frame image or a converted background image, passes it to the derived ProcessFrame, disposes
 * the reference and marks the instance idle again.
 */
using System;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Media.Vfw.Image;

internal abstract class QueuedAnalysisBase
{
    protected abstract void ProcessFrame(ImageData image, Gardalor.Analysis.MotionMap motion, Gardalor.Analysis.BackgroundImage background);

    protected abstract TimeSpan MinFrameInterval { get; }

    protected QueuedAnalysisBase(bool useFrameImage, Gardalor.Analysis.VAPixelFormat pixelFormat)
    {
        this._useFrameImage = useFrameImage;
        this._pixelFormat = pixelFormat;
        // Starting idle lets the first TryStartProcessing launch a worker.
        this._isIdle = true;
        // MinValue lets the first queued frame pass the interval check.
        this._lastFrameTime = DateTime.MinValue;
        // A reference holding null stands for "no pending frame"; both QueueFrame and
        // TryStartProcessing test GetData against null.
        this._pendingFrame = new DataReference<MotionAnalysisFrame>(null);
    }

    public Task WorkerTask => this._workerTask;

    public bool TryStartProcessing()
    {
        // While a worker runs this returns false, and the pending frame stays queued for a later
        // call.
        bool idle = this._isIdle;
        bool result;
        if (idle == false)
        {
            result = false;
        }
        else
        {
            DataReference<MotionAnalysisFrame> frame;
            lock (this._syncRoot)
            {
                DataReference<MotionAnalysisFrame> dataReference = this._pendingFrame.GetData() != null ? this._pendingFrame : null;
                result = dataReference != null;
                if (!result)
                {
                    return result;
                }
                frame = this._pendingFrame;
                // An empty reference is swapped in, so a later QueueFrame will not dispose the
                // frame the worker now owns.
                this._pendingFrame = new DataReference<MotionAnalysisFrame>(null);
            }
            // Idle is cleared before the task starts, so calls made while it runs return false.
            this._isIdle = false;
            Task task = new Task(new Action<object>(this.ProcessQueuedFrame), frame);
            this._workerTask = task;
            task.Start();
        }
        return result;
    }

    public void QueueFrame(DataReference<MotionAnalysisFrame> frame)
    {
        DateTime dateTime = frame.GetData().FrameTimeStamp;
        if (!this.IsIntervalElapsed(dateTime))
        {
            return;
        }
        // Example with a 200 ms interval and frames at 0, 100 and 250 ms: 0 is accepted, 100 is
        // dropped (100 < 200), and 250 is accepted.
        this._lastFrameTime = dateTime;
        // The queue keeps its own reference copy, which is disposed either here on replacement or
        // by the worker.
        DataReference<MotionAnalysisFrame> dataReference = (DataReference<MotionAnalysisFrame>)frame.CreateReferencedCopy();
        lock (_syncRoot)
        {
            if (this._pendingFrame.GetData() != null)
            {
                // A newer frame replaces one that was never processed, so only the latest frame
                // gets analysed.
                this._pendingFrame.Dispose();
            }
            this._pendingFrame = dataReference;
        }
    }

    private static ImageData ConvertImage(ImageData image, McPixelFormats sourceFormat, Gardalor.Analysis.VAPixelFormat targetFormat)
    {
        if (targetFormat.HasFlag(Gardalor.Analysis.VAPixelFormat.Raw))
        {
            return image;
        }
        byte[] converted = null;
        int convertedStride = 0;
        byte[] data = image.Data;
        int width = image.Width;
        int height = image.Height;
        int stride = image.Stride;
        // The source format's bit depth gives the source step per pixel, for example 32-bit BGRA
        // gives 4.
        int bytesPerPixel = PixelFormatExtensions.GetBitsPerPixel(sourceFormat) / 8;
        int bitsPerPixel = image.BitsPerPixel;
        // Rgb24 is tested before Gray8, so if both flags are set the frame is converted to Rgb24.
        if (targetFormat.HasFlag(Gardalor.Analysis.VAPixelFormat.Rgb24))
        {
            // The buffer is allocated at 24 bits per pixel, the three bytes a pixel the converter writes.
            var colorBuffer = ChartRenderer.CreateBuffer(width, height, 24);
            converted = colorBuffer.Data;
            convertedStride = colorBuffer.Stride;
            bitsPerPixel = 24;
            PixelConverter.ConvertBGRAToRgb24(data, converted, width, height, bytesPerPixel, stride, convertedStride);
        }
        else if (targetFormat.HasFlag(Gardalor.Analysis.VAPixelFormat.Gray8))
        {
            var grayBuffer = ChartRenderer.CreateBuffer(width, height, 8);
            converted = grayBuffer.Data;
            convertedStride = grayBuffer.Stride;
            bitsPerPixel = 8;
            PixelConverter.Convert8BGRAToY800(data, converted, width, height, bytesPerPixel, stride, convertedStride);
        }
        return new ImageData(image.Width, image.Height, converted, image.Timestamp, bitsPerPixel, convertedStride);
    }

    private bool IsIntervalElapsed(DateTime frameTime)
    {
        // The property is read on every check, so a change in MinFrameInterval applies from the
        // next frame.
        this._minInterval = this.MinFrameInterval;
        return frameTime - this._lastFrameTime >= this._minInterval;
    }

    private void ProcessQueuedFrame(object state)
    {
        DataReference<MotionAnalysisFrame> dataReference = (DataReference<MotionAnalysisFrame>)state;
        MotionAnalysisFrame data = dataReference.GetData();
        try
        {
            Gardalor.Analysis.MotionMap motionMap = data.MotionMap;
            Gardalor.Analysis.BackgroundImage background = data.Background;
            ImageData imageData = null;
            if (this._useFrameImage)
            {
                imageData = data.GetFrameImage();
            }
            else
            {
                ImageData backgroundData = data.GetBackgroundData();
                if (backgroundData != null)
                {
                    imageData = ConvertImage(backgroundData, data.PixelFormat, this._pixelFormat);
                }
            }
            // When no image is available, no analysis runs, but the reference is still disposed in
            // the finally block.
            if (imageData != null)
            {
                imageData.FrameId = data.FrameId;
                this.ProcessFrame(imageData, motionMap, background);
            }
        }
        catch (Exception ex)
        {
            // The exception is logged and not rethrown, so the lines below still reset the worker
            // state.
            LogHost.LogException(ex, "Exception in analytics");
        }
        finally
        {
            dataReference.Dispose();
        }
        // These are cleared only after disposal, so the next TryStartProcessing can start a new
        // worker.
        this._workerTask = null;
        this._isIdle = true;
    }

    private readonly bool _useFrameImage;

    private readonly Gardalor.Analysis.VAPixelFormat _pixelFormat;

    private DataReference<MotionAnalysisFrame> _pendingFrame;

    private DateTime _lastFrameTime;

    private TimeSpan _minInterval;

    private volatile Task _workerTask;

    private volatile bool _isIdle;

    private readonly object _syncRoot = new object();
}
