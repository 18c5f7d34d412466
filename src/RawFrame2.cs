/*
 * Carries one frame's raw pixel buffer, its width, height and stride, its motion map and its
 * detections. Every property accessor and the constructor lock on the instance, so each single
 * read or write is serialized. Reading several properties in a row still gives no consistent
 * snapshot.
 */
using Gardalor.Analysis;

internal class RawFrame2
{
    #region Public properties
    public byte[] Pixels
    {
        get
        {
            // Returns the stored array itself, so callers share and can modify the same buffer.
            lock (this)
            {
                return _data;
            }
        }

        set
        {
            lock (this)
            {
                _data = value;
            }
        }
    }

    public int Width 
    {
        get
        {
            lock (this)
            {
                return _width;
            }
        }

        set
        {
            lock (this)
            {
                _width = value;
            }
        }
    }

    public int Height
    {
        get
        {
            lock (this)
            {
                return _height;
            }
        }

        set
        {
            lock (this)
            {
                _height = value;
            }
        }
    }

    public int Stride
    {
        get
        {
            lock (this)
            {
                return _stride;
            }
        }

        set
        {
            lock (this)
            {
                _stride = value;
            }
        }
    }

    public MotionMap Motion
    {
        get
        {
            lock (this)
            {
                return _motionMap;
            }
        }

        set
        {
            lock (this)
            {
                _motionMap = value;
            }
        }
    }

    /// <summary>
    /// Like Motion, this hands out the reference that was stored, shared with whoever set it.
    /// </summary>
    public FrameDetections Detections
    {
        get
        {
            lock (this)
            {
                return _detections;
            }
        }

        set
        {
            lock (this)
            {
                _detections = value;
            }
        }
    }
    #endregion

    #region Public methos
    public RawFrame2(byte[] source, int width, int height, int stride, MotionMap map, FrameDetections detections)
    {
        // Locking here orders these writes before later locked reads on other threads; the buffer,
        // map and detections are stored as given, without copying.
        lock (this)
        {
            _data = source;
            _width = width;
            _height = height;
            _stride = stride;
            _motionMap = map;
            _detections = detections;
        }
    }
    #endregion

    #region Private fields
    private byte[] _data;

    private int _width;

    private int _height;

    private int _stride;

    private MotionMap _motionMap;

    private FrameDetections _detections;
    #endregion
}
