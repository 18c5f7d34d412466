/*
 * Holds a snapshot of one analysed frame: a referenced copy of the frame data, an optional clone
 * of the decoded frame, the timestamp, a copy of the motion map, and the detector background image
 * with a per-pixel background mask. _isInitialized works as a free-slot marker. UpdateFrame stores
 * a frame only while the slot is free and then marks it taken, and Dispose releases the stored
 * frames and marks it free again, so each successful UpdateFrame needs a Dispose before the next
 * one succeeds. The update, dispose and image getters share one lock, while the property getters
 * read without it.
 */
using System;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.RealTimeFrameProviding;

internal class MotionAnalysisFrame : IDisposable
{
    private readonly object _lockObject = new object();
    /// <summary>
    /// True means no frame is held and UpdateFrame may store one.
    /// </summary>
    private bool _isInitialized = true;
    /// <summary>
    /// The -1 sentinels make the first non-null motion map count as a size change, so the buffers
    /// get allocated.
    /// </summary>
    private int _bitmapWidth = -1;
    private int _bitmapHeight = -1;
    private int _bitmapSize = -1;

    private readonly BackgroundImage _background = new BackgroundImage();

    private MotionMap _motionMap;

    // Stored copy of frame's data.
    private IFrameData _frameVmdaStorage;
    private IDecodedFrame _frameDataStorage;

    private DateTime _frameTimeStamp;

    public MotionMap MotionMap
    {
        get
        {
            return _motionMap;
        }

        private set
        {
            _motionMap = value;
        }
    }

    public BackgroundImage Background => _background;
    public FrameId FrameId => _frameVmdaStorage.FrameId2;

    public DateTime FrameTimeStamp
    {
        get
        {
            return _frameTimeStamp;
        }

        private set
        {
            _frameTimeStamp = value;
        }
    }

    public bool UpdateFrame(
        IFrameData frameVmdaStorage, IDecodedFrame frameDataStorage, MotionMap motionMap, MotionDetectorAdapter background)
    {
        lock (_lockObject)
        {
            if (!_isInitialized)
            {
                return false;
            }

            // Cleared first so the slot is claimed for the rest of this update, and later calls
            // return false until Dispose.
            _isInitialized = false;

            _frameVmdaStorage = (IFrameData)frameVmdaStorage.CreateReferencedCopy();
            FrameTimeStamp = _frameVmdaStorage.TimeStamp;

            if (frameDataStorage != null)
            {
                _frameDataStorage = frameDataStorage.CloneFrame();
            }
            else
            {
                _frameDataStorage = null;
            }

            // With no motion map the call still succeeds, but the background is not read and keeps
            // its earlier contents.
            if (motionMap == null)
            {
                MotionMap = null;

                return true;
            }

            int width = motionMap.Width;
            int height = motionMap.Height;

            if (IsBitmapSizeChanged(width, height))
            {
                SetBitmapSize(width, height);
            }

            // Runs after any resize so the detector copies into buffers that match the current map
            // size.
            ReadFrameBackground(background);

            MotionMap = new MotionMap(motionMap);

            return true;
        }
    }

    public ImageData GetFrameImage()
    {
        lock (_lockObject)
        {
            return _frameVmdaStorage.GetImageData();
        }
    }

    public ImageData GetBackgroundData()
    {
        lock (_lockObject)
        {
            // Null when UpdateFrame received no decoded frame.
            return _frameDataStorage?.GetImageData();
        }
    }

    public McPixelFormats PixelFormat => _frameDataStorage.Format;

    /// <summary>
    /// Background buffers are not released here, and they are reused by later updates of the same
    /// size.
    /// </summary>
    public void Dispose()
    {
        lock (_lockObject)
        {
            _frameVmdaStorage.Dispose();

            _frameDataStorage?.Dispose();

            _isInitialized = true;
        }
    }

    private bool IsBitmapSizeChanged(int newWidth, int newHeight)
    {
        return newWidth != _bitmapWidth || newHeight != _bitmapHeight;
    }

    private void SetBitmapSize(int width, int height)
    {
        _bitmapWidth = width;
        _bitmapHeight = height;

        // For example, a 640x480 map gives 307200 entries in each mask array, and the background
        // image uses 24 bits per pixel.
        _bitmapSize = width * height;

        Background.Background = new ImageData(width, height, DateTime.Now, 24, 0);
        Background.IsBackground = new bool[_bitmapSize];

        _tmpIsBackground = new int[_bitmapSize];
    }

    private int[] _tmpIsBackground;

    private void ReadFrameBackground(MotionDetectorAdapter background)
    {
        // The detector writes the mask as ints into a scratch array. Each nonzero value becomes
        // true in the bool mask.
        background.CopyDataTo(Background.Background.Data, _tmpIsBackground);

        for (int i = 0; i < _bitmapSize; i++)
        {
            Background.IsBackground[i] = _tmpIsBackground[i] != 0;
        }
    }
}
