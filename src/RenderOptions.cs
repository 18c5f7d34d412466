/*
 * Holds an immutable set of render parameters compared by value, where all five properties must
 * match for equality. Scale quality defaults to low and GPU decoding to off.
 */
using System;

using Gardalor;
using Gardalor.Config;

public class RenderOptions : IEquatable<RenderOptions>
{
    private readonly Int32Size _renderSize;
    private readonly StreamTypes _streamType;
    private readonly IppScaleQuality _scaleQuality;
    private readonly bool _useGpuDecoding;

    public RenderOptions(
        Int32Size renderSize,
        StreamTypes streamType,
        RotationModes rotationMode,
        IppScaleQuality scaleQuality = IppScaleQuality.Low,
        bool useGpuDecoding = false)
    {
        this._renderSize = renderSize;
        this._streamType = streamType;
        this.RotationMode = rotationMode;
        this._useGpuDecoding = useGpuDecoding;
        this._scaleQuality = scaleQuality;
    }

    public Int32Size RenderSize { get { return this._renderSize; } }

    public StreamTypes StreamType { get { return this._streamType; } }

    public RotationModes RotationMode { get; }

    public IppScaleQuality ScaleQuality { get { return this._scaleQuality; } }

    public bool UseGpuDecoding { get { return this._useGpuDecoding; } }

    /// <summary>
    /// This null check is a reference comparison, since the class defines no equality operator.
    /// </summary>
    public bool Equals(RenderOptions other)
    {
        if (other == null)
        {
            return false;
        }

        if (other.RenderSize != this.RenderSize)
        {
            return false;
        }

        if (other.StreamType != this.StreamType)
        {
            return false;
        }

        if (other.RotationMode != this.RotationMode)
        {
            return false;
        }

        if (other.ScaleQuality != this.ScaleQuality)
        {
            return false;
        }

        if (other.UseGpuDecoding != this.UseGpuDecoding)
        {
            return false;
        }

        return true;
    }

    public override bool Equals(object obj)
    {
        // The as cast also accepts derived instances, which are then compared on these five
        // properties only.
        var other = obj as RenderOptions;
        if (other == null)
        {
            return false;
        }

        return this.Equals(other);
    }

    public override int GetHashCode()
    {
        // Hashes only the size, stream type and GPU flag, leaving out rotation and scale quality.
        // Equal instances still hash alike, but options that differ only in those two fields
        // collide.
        return this.RenderSize.GetHashCode() ^ this.StreamType.GetHashCode() ^ this.UseGpuDecoding.GetHashCode();
    }
}
