using Gardalor;

using Config=Gardalor.Config;

/// <summary>
/// The decoding settings a decoder session finds best for a request, under the name the parameter
/// trackers use; they are DecodingSettings and compare the same way.
/// </summary>
public class DecodedVideoParams : DecodingSettings
{
    public DecodedVideoParams(Int32Size renderSize,
        StreamTypes streamType, Config.RotationModes rotationMode, IppScaleQuality scaleQuality = IppScaleQuality.Low, bool useGpuDecoding = false)
        : base(renderSize, streamType, rotationMode, scaleQuality, useGpuDecoding)
    {
    }
}
