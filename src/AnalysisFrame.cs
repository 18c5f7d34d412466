/*
 * Holds one reusable slot of frame data for analysis. TrySet claims a free slot and fills it with
 * a referenced copy of the encoded frame, a clone of the decoded frame, a copy of the motion map
 * and a background snapshot. Dispose releases the images and frees the slot again. Background
 * buffers are sized from the motion map and kept between uses, and are reallocated only when its
 * width or height changes. All slot state is guarded by _syncRoot.
 */
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Util;
using System;

internal class AnalysisFrame : IDisposable
{
    private readonly object _syncRoot = new object();
    /// <summary>
    /// True while the slot may be claimed; TrySet clears it and Dispose sets it back.
    /// </summary>
    private bool _isFree = true;
    private IEncodedFrame _image;
    private readonly BackgroundImage _background = new BackgroundImage();
    /// <summary>
    /// -1 makes the first motion map of any size allocate the background buffers.
    /// </summary>
    private int _width = -1;
    private int _height = -1;
    private int _pixelCount = -1;
    private int _rgbSize = -1;
    private IDecodedVideoFrame _rgbImage;
    private MotionMap _motionMap;
    private int[] _backgroundMask;
    private DateTime _timestamp;
    public MotionMap Map { get { return _motionMap; } }
    public BackgroundImage Background { get { return _background; } }

    public bool TrySet(IEncodedFrame image, IDecodedVideoFrame rgbImage, MotionMap motionMap, MotionDetectorBase2 backMap)
    {
        lock (_syncRoot)
        {
            // A claimed slot refuses new data, so the caller moves on to the next slot.
            if (!_isFree)
                return false;
            _isFree = false;

            _image = (IEncodedFrame)image.CreateReferencedCopy();
            Timestamp = _image.Timestamp;
            if (rgbImage != null)
                _rgbImage = rgbImage.Clone();
            else
                _rgbImage = null;

            // Without a motion map the background is left as it was and Map reads null.
            if (motionMap == null)
            {
                _motionMap = null;
                return true;
            }

            int width = motionMap.Width;
            int height = motionMap.Height;
            if (ShouldUpdateBackground(width, height))
                UpdateBackgroundSize(width, height);
            CopyBackground(backMap);

            _motionMap = new MotionMap(motionMap);
            return true;
        }
    }

    private bool ShouldUpdateBackground(int width, int height)
    {
        return width != _width || height != _height;
    }

    private void UpdateBackgroundSize(int width, int height)
    {
        _width = width;
        _height = height;
        _pixelCount = width * height;
        // For a 640x480 map, _pixelCount is 307200 and _rgbSize is 921600 bytes, three per pixel.
        _rgbSize = height * 3 * width;
        _background.Background = new ImageData(width, height, DateTime.Now, 24, 0);
        _background.IsBackground = new bool[_pixelCount];
        _backgroundMask = new int[_pixelCount];
    }

    private void CopyBackground(MotionDetectorBase2 backMap)
    {
        backMap.OnGetBayerFromDll(_background.Background.Data, _backgroundMask);
        // A nonzero mask entry marks that pixel as background.
        for (int index = 0; index < _pixelCount; index++)
            _background.IsBackground[index] = _backgroundMask[index] != 0;
    }

    public ImageData GetImage()
    {
        lock (_syncRoot)
        {
            return _image.ToImageData();
        }
    }

    public ImageData GetRgbImage()
    {
        lock (_syncRoot)
        {
            return _rgbImage?.ToImageData();
        }
    }

    public McPixelFormats RgbPixelFormat { get { return ((IVideoFrame)(_rgbImage)).Format; } }

    public DateTime Timestamp 
    {
        get
        {
            return this._timestamp;
        } 
        private set
        {
            this._timestamp = value;
        } 
    }
    /// <summary>
    /// Returns the slot to the free state so TrySet can fill it again.
    /// </summary>
    public void Dispose()
    {
        lock (_syncRoot)
        {
            ((IDisposable)_image).Dispose();
            if (_rgbImage != null)
                ((IDisposable)_rgbImage).Dispose();
            _isFree = true;
        }
    }
}
