using System;
using Gardalor;

/// <summary>
/// Frame whose pixel data is a reference-counted byte view; it holds its own copy, which is
/// released in Dispose.
/// </summary>
public class ReferencedBytesFrame : ReadonlyImageData
{
    private readonly IReferencedBytes _referencedBytes;

    public ReferencedBytesFrame(
        DateTime timestamp,
        System.Drawing.Size resolution,
        int quantizerParam,
        int codecSubtype,
        IReferencedBytes referencedBytes)
        : base(timestamp, resolution, quantizerParam, codecSubtype)
    {
        this._referencedBytes = referencedBytes.CreateReferencedBytesCopy(); //copy, because referencedbytes may contain the same instance as this object
    }

    /// <summary>
    /// Each call pins the buffer afresh, so the caller must dispose the result to free the pin.
    /// </summary>
    public override IUnsafeBytes TryGetUnsafeBytes()
    {
        return new PinnedUnsafeBytes(this._referencedBytes);
    }

    /// <summary>
    /// Stride and BitPerPixel go back into the quantizerParam and codecSubtype positions, which the
    /// constructor hands on to the base as stride and bits per pixel.
    /// </summary>
    public override IReferencedData CreateReferencedCopy()
    {
        return new ReferencedBytesFrame(this.Timestamp,
            this.Size,
            this.Stride,
            this.BitPerPixel,
            this._referencedBytes);
    }

    public override void Dispose()
    {
        this._referencedBytes.Dispose();
        base.Dispose();
    }
}
