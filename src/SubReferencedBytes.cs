/*
 * Presents a window of a parent IReferencedBytes over the same Buffer, starting at startIndex and
 * length bytes long. The constructor checks the bounds against the parent and keeps a referenced
 * copy of the parent, which Dispose releases. Copies and nested windows are built through Create,
 * and each takes another copy of its parent. Consumer counts are forwarded to that parent copy.
 */
using System;
using Gardalor;

public class SubReferencedBytes : IDisposable, IReferencedData, IReferencedBytes
{
    private readonly int _startIndex;
    private readonly int _length;
    private readonly IReferencedBytes _referencedBytes;

    public byte this[int relativeIndex]
    {
        // Indexes are shifted by startIndex and passed to the parent without being checked against
        // this window's length.
        get { return this._referencedBytes[this._startIndex + relativeIndex]; }
        set { this._referencedBytes[this._startIndex + relativeIndex] = value; }
    }

    public static IReferencedBytes Create(
        IReferencedBytes referencedBytes,
        int startIndex,
        int length)
    {
        return new SubReferencedBytes(referencedBytes, startIndex, length);
    }
    
    private SubReferencedBytes(
        IReferencedBytes referencedBytes,
        int startIndex,
        int length)
    {
        if (referencedBytes == null)
        {
            throw new ArgumentNullException("referencedBytes");
        }
        // startIndex may equal the parent's Length, which allows an empty window at the end. With
        // a 10-byte parent, start 10 with length 0 passes, and start 8 with length 3 fails.
        if (startIndex <0 || startIndex >referencedBytes.Length)
        {
            throw new ArgumentOutOfRangeException("startIndex");
        }
        if (length<0 || startIndex + length > referencedBytes.Length)
        {
            throw new ArgumentOutOfRangeException("length");
        }

        this._startIndex = startIndex;
        this._length = length;

        // The window keeps its own referenced copy, so the caller may dispose the object it passed
        // in.
        this._referencedBytes = (IReferencedBytes)referencedBytes.CreateReferencedCopy();
    }

    public void Dispose()
    {
        this._referencedBytes.Dispose(); //because GC don't reliaze about unmanaged resources may contain
    }

    public IReferencedData CreateReferencedCopy()
    {
        return Create(
            this._referencedBytes,
            this._startIndex,
            this._length);
    }

    public int Offset
    {
        // Offsets compound: parent Offset 5 with startIndex 2 gives 7, and a window at 3 inside
        // this one gives 10.
        get { return this._referencedBytes.Offset + this._startIndex; }
    }

    public int Length
    {
        get { return this._length; }
    }

    public byte[] Buffer
    {
        get { return this._referencedBytes.Buffer; }
    }

    public IReferencedBytes CreateReferencedBytesCopy()
    {
        return Create(
            this._referencedBytes,
            this._startIndex,
            this._length);
    }

    public IReferencedBytes CreateSubReferencedBytes(int startIndex, int length)
    {
        // This wraps the window itself, not the parent, so the nested bounds are checked against
        // this window's length.
        return Create(this, startIndex, length);
    }

    /// <summary>
    /// The window has no counter of its own: consumers are counted on the parent's bytes.
    /// </summary>
    public void RetainConsumers(int count)
    {
        this._referencedBytes.RetainConsumers(count);
    }

    public void ReleaseConsumers(int count)
    {
        this._referencedBytes.ReleaseConsumers(count);
    }
}
