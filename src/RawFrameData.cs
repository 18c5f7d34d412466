/*
 * Holds one frame's raw bytes together with its width, height, stride, motion map and detections,
 * each behind a lock on the instance.
 */
using System.Windows;

using LicenseMng;

using DirectShowLib;

using Gardalor;
using Gardalor.Util;
using Gardalor.Analysis;
using Gardalor.Media.Vfw.Image;

using CudaDecodeLib;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Every property read and write takes the same lock on the instance, so each single access is
/// atomic. Reading several properties in a row can still mix values from different updates; a
/// caller can lock the instance around such reads, since the properties use the same lock.
/// </summary>
internal class RawFrameData
{
    /// <summary>
    /// Stored and returned by reference; the lock covers swapping the array, not changes to its
    /// contents.
    /// </summary>
    private byte[] _data;
    private int _width;
    private int _height;
    private int _stride;
    private MotionMap _motionMap;
    /// <summary>
    /// The reference is stored as given, so it stays shared with its creator.
    /// </summary>
    private FrameDetections _detections;
    public byte[] Data
    { 
        get
        {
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
    public MotionMap Map 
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

    /// <summary>
    /// The arguments are stored as given, with no copying and no checks on size or stride.
    /// </summary>
    public RawFrameData(byte[] array, int width, int height, int stride, MotionMap motionMap, FrameDetections detections)
    {
        lock (this)
        {
            _data = array;
            _width = width;
            _height = height;
            _stride = stride;
            _motionMap = motionMap;
            _detections = detections;
        }
    }
}
