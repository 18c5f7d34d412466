/*
 * Wraps a frame's pixel data, together with its timestamp and dimensions, as a read-only image.
 * The abstract base stores the metadata and makes every property throw ObjectDisposedException
 * after Dispose. The subclasses differ in where the bytes live: a referenced byte buffer that is
 * pinned on request, or a shared-memory video frame that hands out its own unsafe bytes. Each
 * instance holds its own reference to the data and releases only that reference in Dispose, so
 * CreateReferencedCopy yields an instance with an independent lifetime.
 */
using System;
using System.Drawing;
using Gardalor;

#region Public Classes

public abstract class ReadonlyImageData : IDisposable, IReferencedData, IReferencedImage
{
    #region Constructors

    /// <summary>
    /// Size and width/height are stored as given; nothing here compares them.
    /// </summary>
    protected ReadonlyImageData(DateTime timestamp, Size size, int width, int height)
    {
        _timestamp = timestamp;
        _size = size;
        _width = width;
        _height = height;
    }
    #endregion
    #region Instance Data

    readonly DateTime _timestamp;
    readonly Size _size;
    readonly int _width;
    readonly int _height;
    #endregion
    #region IReferencedImage implementation

    public DateTime Timestamp
    {
        get
        {
            ThrowObjectDisposedException();
            return _timestamp;
        }
    }

    public Size Size
    {
        get
        {
            ThrowObjectDisposedException();
            return _size;
        }
    }

    public int Width
    {
        get
        {
            ThrowObjectDisposedException();
            return _width;
        }
    }

    public int Height
    {
        get
        {
            ThrowObjectDisposedException();
            return _height;
        }
    }
    #endregion
    #region Abstract Methods

    public abstract IUnsafeBytes TryGetUnsafeBytes();

    public abstract IReferencedData CreateReferencedCopy();
    #endregion

    #region IDisposable implementation

    /// <summary>
    /// volatile, so a Dispose on one thread is seen by property reads on another.
    /// </summary>
    volatile bool _disposed;


    /// <summary>
    /// Virtual so that subclasses release their data first and then call this to set the flag.
    /// </summary>
    public virtual void Dispose()
    {
        _disposed = true;
    }
    #endregion

    #region Private Methods

    void ThrowObjectDisposedException()
    {
        if (_disposed) throw new ObjectDisposedException("ReadonlyImageData");
    }
    #endregion
}

public class BytesImageData : ReadonlyImageData
{
    #region Constructors
    public BytesImageData(DateTime timestamp, Size size, int width, int height, IReferencedBytes referencedBytes) : base(timestamp, size, width, height)
    {
        _referencedBytes = referencedBytes.CreateReferencedBytesCopy();
    }
    #endregion
    #region Instance Fields

    readonly IReferencedBytes _referencedBytes;
    #endregion

    #region ReadonlyImageData implementation

    /// <summary>
    /// Each call pins anew. The caller must dispose the returned PinnedReferencedBytes to unpin the
    /// array and release the extra reference.
    /// </summary>
    public override IUnsafeBytes TryGetUnsafeBytes()
    {
        return new PinnedReferencedBytes(_referencedBytes);
    }

    public override IReferencedData CreateReferencedCopy()
    {
        // The constructor takes its own copy, so this instance's reference is passed as it is.
        return new BytesImageData(Timestamp, Size, Width, Height, _referencedBytes);
    }

    public override void Dispose()
    {
        // This instance's reference is released before the flag is set; the base getters check
        // only the flag.
        _referencedBytes.Dispose();
        base.Dispose();
    }
    #endregion
}

public class ProviderImageData : ReadonlyImageData
{
    #region Constructors

    public ProviderImageData(DateTime timestamp, Size size, int width, int height, ISharedMemoryVideoFrame sharedMemoryFrame) : base(timestamp, size, width, height)
    {
        // The caller's frame is cloned, and Dispose disposes only the clone, never the frame
        // passed in.
        _sharedMemoryFrame = sharedMemoryFrame.Clone2();
    }
    #endregion
    #region Instance Fields

    readonly ISharedMemoryVideoFrame _sharedMemoryFrame;
    #endregion
    #region ReadonlyImageData implementation

    public override IUnsafeBytes TryGetUnsafeBytes()
    {
        // No pinning happens here; the shared-memory frame supplies the bytes itself.
        return _sharedMemoryFrame.GetUnsafeBytes();
    }

    public override IReferencedData CreateReferencedCopy()
    {
        // Passes its own frame, and the constructor clones it again, so the copy holds a separate
        // frame object that this instance's Dispose leaves alone.
        return new ProviderImageData(Timestamp, Size, Width, Height, _sharedMemoryFrame);
    }

    public override void Dispose()
    {
        _sharedMemoryFrame.Dispose();
        base.Dispose();
    }
    #endregion
}

#endregion
