/*
 * Converts between IppScaleQuality and the unified ScaleQuality by casting the underlying number,
 * so members match by numeric value, not by name.
 */
using System;
using Gardalor;

public static class ScaleQualityExtensions
{
    public static Gardalor.Services.ScaleQuality ToUnifiedScaleQuality(this IppScaleQuality scaleQuality)
    {
        try
        {
            // The cast does not check that the value is a defined member of the target enum.
            return (Gardalor.Services.ScaleQuality)scaleQuality;
        }
        catch (Exception ex)
        {
            throw new InvalidCastException("Can't convert ippScale to unified", ex);
        }
    }

    public static IppScaleQuality ToIppScaleQuality(this Gardalor.Services.ScaleQuality scaleQuality)
    {
        try
        {
            return (IppScaleQuality)scaleQuality;
        }
        catch (Exception ex)
        {
            throw new InvalidCastException("Can't convert unified scale to ipp", ex);
        }
    }
}
