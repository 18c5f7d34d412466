/*
 * Exposes the raw bytes of a decoded frame image as IReferencedBytes, always starting at offset 0
 * and spanning the whole RawBytes array. The constructor keeps the result of Clone3 on the given
 * frame. Each referenced copy builds a new object that calls Clone3 again, so each instance
 * disposes its own frame image. A volatile flag set by Dispose makes the accessors and copy
 * methods throw ObjectDisposedException afterwards.
 */
using System;
using Gardalor;

public class DecodedFrameBytes : IDisposable, IReferencedData, IReferencedBytes
{
    private readonly IFrameImage _frameImage;

    private volatile bool _isDisposed;

    public static DecodedFrameBytes Create(IFrameImage decodedVideoFrame)
    {
        return new DecodedFrameBytes(decodedVideoFrame);
    }
    private DecodedFrameBytes(IFrameImage decodedVideoFrame)
    {
        if (decodedVideoFrame == null)
        {
            throw new ArgumentNullException("decodedVideoFrame");
        }

        // Dispose releases the Clone3 result; the frame passed in stays with the caller.
        this._frameImage = decodedVideoFrame.Clone3();
    }

    public void Dispose()
    {
        this._frameImage.Dispose(); //release copy, because GC don't reliaze about unmanaged resources may contain
        // The flag is volatile, so a thread reading it sees the write without a lock.
        this._isDisposed = true;
    }

    public int Offset
    {
        get {
            this.ThrowIfDisposed();
            return 0;
        }
    }

    public int Length
    {
        get {
            this.ThrowIfDisposed();
            return this._frameImage.RawBytes.Length; }
    }

    public byte[] Buffer
    {
        get {
            this.ThrowIfDisposed();
            return this._frameImage.RawBytes; }
    }

    public byte this[int relativeIndex]
    {
        get {
            this.ThrowIfDisposed();
            return this._frameImage.RawBytes[relativeIndex]; }
        set {
            this.ThrowIfDisposed();
            this._frameImage.RawBytes[relativeIndex] = value; }
    }

    public IReferencedData CreateReferencedCopy()
    {
        return this.CreateReferencedBytesCopy();
    }

    public IReferencedBytes CreateReferencedBytesCopy()
    {
        this.ThrowIfDisposed();
        return new DecodedFrameBytes(this._frameImage);
    }

    public IReferencedBytes CreateSubReferencedBytes(int startIndex, int length)
    {
        this.ThrowIfDisposed();
        // SubReferencedBytes takes its own copy through CreateReferencedCopy, which here means
        // another Clone3, so the window does not depend on this object staying undisposed.
        return SubReferencedBytes.Create(this, startIndex, length);
    }

    private void ThrowIfDisposed()
    {
        if (this._isDisposed)
        {
            throw new ObjectDisposedException("ReferencedBytesBasedOnDecoded");
        }
    }
}
