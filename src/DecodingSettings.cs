/*
 * Immutable bundle of decoding parameters (render size, stream type, rotation mode, scale quality
 * and the GPU flag) with value equality. Callers can compare two instances field by field instead
 * of by reference. Every property is fixed by the constructor, because RotationMode's setter is
 * private and the other properties only read readonly fields.
 */
using System;

using Gardalor;

using Config=Gardalor.Config;

// ReSharper disable once CheckNamespace
public class DecodingSettings : IEquatable<DecodingSettings>
{
    readonly Int32Size _renderSize;

    public Int32Size RenderSize
    {
        get { return _renderSize; }
    }

    readonly StreamTypes _streamType;

    public StreamTypes StreamType
    {
        get { return _streamType; }
    }

    public Config.RotationModes RotationMode { get; private set; }

    readonly IppScaleQuality _scaleQuality;

    public IppScaleQuality ScaleQuality
    {
        get { return _scaleQuality; }
    }

    readonly bool _useGpuDecoding;

    public bool UseGpuDecoding
    {
        get { return _useGpuDecoding; }
    }

    /// <summary>
    /// When omitted, scale quality defaults to Low and GPU decoding is off.
    /// </summary>
    public DecodingSettings(Int32Size renderSize,
        StreamTypes streamType, Config.RotationModes rotationMode, IppScaleQuality scaleQuality = IppScaleQuality.Low, bool useGpuDecoding = false)
    {
        _renderSize = renderSize;
        _streamType = streamType;
        RotationMode = rotationMode;
        _useGpuDecoding = useGpuDecoding;
        _scaleQuality = scaleQuality;
    }

    /// <summary>
    /// Compares all five properties and returns false at the first mismatch. A null argument also
    /// yields false.
    /// </summary>
    public bool Equals(DecodingSettings other)
    {
        if (other == null)
            return false;

        if (other.RenderSize != RenderSize)
            return false;

        if (other.StreamType != StreamType)
            return false;
            
        if (other.RotationMode != RotationMode)
            return false;
            
        if (other.ScaleQuality != ScaleQuality)
            return false;
            
        if (other.UseGpuDecoding != UseGpuDecoding)
            return false;

        return true;
    }

    /// <summary>
    /// The `as` cast turns null or any non-DecodingSettings object into false before the typed
    /// comparison runs. The object override below routes through here.
    /// </summary>
    public bool Equals2(object obj)
    {
        var other = obj as DecodingSettings;
        if (other == null)
            return false;
        return Equals(other);
    }

    public override bool Equals(object obj)
    {
        return Equals2(obj);
    }

    /// <summary>
    /// Only three of the five compared fields are hashed. Settings that differ only in rotation or
    /// scale quality share a hash code. Equal settings still hash alike, because every hashed field
    /// is also compared.
    /// </summary>
    public override int GetHashCode()
    {
        return RenderSize.GetHashCode()
               ^ StreamType.GetHashCode()
               ^ UseGpuDecoding.GetHashCode();
    }
}
