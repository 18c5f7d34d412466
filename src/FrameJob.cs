/*
 * A reusable pool slot that holds one frame for analysis: a referenced copy of the decoded frame,
 * a clone of the real-time frame, a copy of the motion map and a background snapshot. TryLoad
 * claims a free slot and Dispose frees it again. Loading, the image reads and releasing share one
 * lock, because analysis tasks read from the slot while the dispatcher loads others.
 */
using System;
using System.Drawing;
using Gardalor;
using Gardalor.Analysis;

internal class FrameJob : IDisposable
{
    #region Public methods
    public bool TryLoad(IDecodedFrame decodedFrame, IVideoFrame2 videoFrame, MotionMap motionMap, BackgroundModel backgroundModel)
    {
        lock (_lock)
        {
            // _isNew marks the slot as free; a slot already holding a frame refuses the load.
            if (_isNew == false)
            {
                return false;
            }
            _isNew = false;

            _frame = (IDecodedFrame)decodedFrame.CreateReferencedCopy();
            _timeStamp = _frame.Timestamp;

            _realTimeFrame = videoFrame != null ? videoFrame.Clone() : null;

            // Without a motion map the background is not refreshed and Motion is null.
            if (motionMap == null)
            {
                _motionMap = null;
                return true;
            }

            int width = motionMap.Width;
            int height = motionMap.Height;
            // Background buffers are reallocated only when the size changes; the initial -1 values
            // force this on the first load.
            if (WasResolutionChanged(width, height))
            {
                UpdateBackgroundSize(width, height);
            }

            ReadFromPointers(backgroundModel);
            _motionMap = new MotionMap(motionMap);

            return true;
        }
    }

    public ImageData GetPartialImage()
    {
        lock (_lock)
        {
            return _frame.ToImage();
        }
    }

    public ImageData GetDecodedImage()
    {
        lock (_lock)
        {
            return _realTimeFrame != null ? _realTimeFrame.GetImageData() : null;
        }
    }

    public void Dispose()
    {
        lock (_lock)
        {
            _frame.Dispose();
            if (_realTimeFrame != null)
            {
                _realTimeFrame.Dispose();
            }

            // Only resets the free flag; the motion map and background stay until the next load
            // overwrites them.
            _isNew = true;
        }
    }
    #endregion

    #region Public properties
    public Gardalor.Analysis.MotionMap Motion { get { return _motionMap; } }

    public Gardalor.Analysis.BackgroundImage Background { get { return _background; } }

    /// <summary>
    /// The executor reads this only after GetDecodedImage returned data, so a real-time frame is
    /// present then.
    /// </summary>
    public McPixelFormats PixelFormat { get { return _realTimeFrame.Format; } }

    public DateTime Timestamp { get { return _timeStamp; } }
    #endregion

    #region Private constants
    private const int RgbMultiplier = 3;
    #endregion

    #region Private methods
    private bool WasResolutionChanged(int width, int height)
    {
        return width != _width || height != _height;
    }

    private void UpdateBackgroundSize(int width, int height)
    {
        _width = width;
        _height = height;

        _pixelsCount = width * height;
        _dataSize = CalculateDataSize(width, height);
        _background.Background = new ImageData { Size = new Size { Width = width, Height = height }, Data = new byte[_dataSize] };
        _background.IsBackground = new bool[_pixelsCount];
        _backgroundPointers = new int[_pixelsCount];
    }

    private int CalculateDataSize(int width, int height)
    {
        // Three bytes per pixel: 640 x 480 gives 921,600 bytes.
        return height * RgbMultiplier * width;
    }

    private void ReadFromPointers(BackgroundModel backgroundModel)
    {
        backgroundModel.PopulateBackgroundPointers(_background.Background.Data, _backgroundPointers);
        for (int i = 0; i < _pixelsCount; i++)
        {
            // A non-zero pointer from the background model marks the pixel as background.
            _background.IsBackground[i] = _backgroundPointers[i] != 0;
        }
    }
    #endregion

    #region Private fields
    private readonly object _lock = new object();

    private DateTime _timeStamp;

    private IDecodedFrame _frame;

    private IVideoFrame2 _realTimeFrame;

    private MotionMap _motionMap;

    private bool _isNew = true;

    private readonly Gardalor.Analysis.BackgroundImage _background = new Gardalor.Analysis.BackgroundImage();

    private int[] _backgroundPointers;

    private int _width = -1;

    private int _height = -1;

    private int _pixelsCount = -1;

    private int _dataSize = -1;
    #endregion
}
