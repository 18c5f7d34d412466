/*
 * Provides two holders that hand out image bytes as IUnsafeBytes. ReusableBytesFrame keeps its own
 * Clone2 of a pooled frame and serves unsafe bytes from it. It builds copies by passing that clone
 * to a new frame, which clones it again. PinnedUnsafeBytes takes its own referenced copy of a byte
 * window, pins that copy's managed array and exposes a raw pointer into it, keeping both alive
 * until Dispose.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor;

public class ReusableBytesFrame : ReadonlyImageData
{
    private readonly IPooledFrame _pooledFrame;

    public ReusableBytesFrame(DateTime timestamp,
        System.Drawing.Size resolution,
        int quantizerParam, 
        int codecSubtype,
        IPooledFrame decodedVideoFrame)
        : base(timestamp, resolution, quantizerParam, codecSubtype)
    {
        this._pooledFrame = decodedVideoFrame.Clone2(); //make copy of video frame, because buffer may contain it's own instance of the same buffer
    }

    public override IUnsafeBytes TryGetUnsafeBytes()
    {
        return this._pooledFrame.GetUnsafeBytes();
    }

    public override IReferencedData CreateReferencedCopy()
    {
        return new ReusableBytesFrame(this.Timestamp,
            this.ImageSize,
            this.Width,
            this.CodecSubtype,
            this._pooledFrame);
    }

    public override void Dispose()
    {
        this._pooledFrame.Dispose();
        base.Dispose();
    }
}

public class PinnedUnsafeBytes : IDisposable, IReferencedData, IUnsafeBytes
{
    private readonly IReferencedBytes _referencedBytes;
    private readonly GCHandle _pinHandle;
    private readonly int _relativeOffset;
    private readonly IntPtr _pointer;

    public PinnedUnsafeBytes(IReferencedBytes referencedBytes)
        : this(referencedBytes, 0)
    {
    }

    private PinnedUnsafeBytes(IReferencedBytes referencedBytes, int relativeOffset)
    {
        if (referencedBytes == null)
        {
            throw new ArgumentNullException("referencedBytes");
        }

        //bytes object must exist maximum as long as this object exist, because we use it's bytes (unmanaged ptr to managed data)
        this._referencedBytes = referencedBytes.CreateReferencedBytesCopy();

        // Pinning stops the garbage collector from moving the array, so the pointer computed below
        // stays valid until the handle is freed.
        GCHandle pin = GCHandle.Alloc(this._referencedBytes.Buffer, GCHandleType.Pinned);
        IntPtr gcBufferPtr = pin.AddrOfPinnedObject();

        // With Offset 10 in the shared array and relativeOffset 4, the pointer lands 14 bytes past
        // the array start.
        this._pointer = gcBufferPtr + this._referencedBytes.Offset + relativeOffset;
        this._pinHandle = pin;
        this._relativeOffset = relativeOffset;
    }

    public void Dispose()
    {
        // The pin is freed before the bytes copy is released; Pointer no longer refers to pinned
        // memory after this.
        this._pinHandle.Free();
        this._referencedBytes.Dispose();
    }

    public IReferencedData CreateReferencedCopy()
    {
        // Each copy pins the array again and holds its own referenced copy, so copies are disposed
        // independently.
        return new PinnedUnsafeBytes(this._referencedBytes, this._relativeOffset);
    }

    public IntPtr Pointer
    {
        get { return this._pointer; }
    }

    public int Length
    {
        // Length shrinks by the relative offset: a 100-byte window viewed from offset 4 reports
        // 96.
        get { return this._referencedBytes.Length - this._relativeOffset; }
    }

    public IUnsafeBytes CreateSubBytes(int offset)
    {
        // Offsets add up: a sub-view at 2 taken from a view already at 4 points 6 bytes into the
        // window.
        return new PinnedUnsafeBytes(this._referencedBytes, this._relativeOffset + offset);
    }
}
