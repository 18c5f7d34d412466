/*
 * Immutable description of how a stream is rendered, compared by value so that equal profiles
 * match in Equals and in hashed collections.
 */
using System;
using Gardalor;

public class StreamProfile : IEquatable<StreamProfile>
{
    private readonly FrameSize _renderSize;

    public FrameSize RenderSize
    {
        get { return _renderSize; }
    }

    private readonly Gardalor.StreamTypes _streamType;

    public Gardalor.StreamTypes StreamType
    {
        get { return _streamType; }
    }

    private readonly Gardalor.Config.RotationModes _rotationMode;

    public Gardalor.Config.RotationModes RotationMode
    {
        get { return _rotationMode; }
    }

    private readonly Gardalor.IppScaleQuality _scaleQuality;

    public Gardalor.IppScaleQuality ScaleQuality
    {
        get { return _scaleQuality; }
    }

    private readonly bool _useGpuDecoding;

    public bool UseGpuDecoding
    {
        get { return _useGpuDecoding; }
    }

    /// <summary>
    /// When omitted, scale quality defaults to Low and GPU decoding to off.
    /// </summary>
    public StreamProfile(FrameSize renderSize, Gardalor.StreamTypes streamType, Gardalor.Config.RotationModes rotationMode, Gardalor.IppScaleQuality scaleQuality = Gardalor.IppScaleQuality.Low, bool useGpuDecoding = false)
    {
        _renderSize = renderSize;
        _streamType = streamType;
        _rotationMode = rotationMode;
        _useGpuDecoding = useGpuDecoding;
        _scaleQuality = scaleQuality;
    }

    /// <summary>
    /// Two profiles are equal only when all five fields match, and a null argument is never equal.
    /// </summary>
    public bool Equals(StreamProfile other)
    {
        if ( other == null )
            return false;
        if ( !FrameSize.Equals(other.RenderSize, RenderSize) )
            return false;
        if ( other.StreamType != StreamType )
            return false;
        if ( other.RotationMode != RotationMode )
            return false;
        if ( other.ScaleQuality != ScaleQuality )
            return false;
        if ( other.UseGpuDecoding != UseGpuDecoding )
            return false;
        return true;
    }

    public override bool Equals(object obj)
    {
        // Null and objects that are not a StreamProfile fail the as-cast and compare unequal.
        var other = obj as StreamProfile;
        if ( other == null )
            return false;
        return Equals(other);
    }

    public override int GetHashCode()
    {
        // Only render size, stream type and the GPU flag are hashed. Because Equals checks these
        // too, equal profiles always get equal hashes, while profiles that differ only in rotation
        // or scale quality share a hash.
        return RenderSize.GetHashCode() ^ StreamType.GetHashCode() ^ UseGpuDecoding.GetHashCode();
    }
}
