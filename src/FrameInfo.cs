/*
 * Describes one frame by its payload time, dependency count, frame id, encoding format and whether
 * its source stream has B-frames. The shorter constructors chain to the full one and set the
 * B-frame flag to false; the shortest also uses the default frame id and H264_I.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public class FrameInfo
{
    private bool? m_isSourceStreamHasBFrames;
    public DateTime PayloadTimeUtc;
    public int DependenciesCount;
    public readonly FrameId FrameId;
    public readonly FrameEncodingFormats EncodingFormat;

    public FrameInfo(DateTime payloadTimeUtc, FrameId frameId, int dependenciesCount, FrameEncodingFormats frameEncodingFormats, bool? isSourceStreamHasBFrames)
    {
        PayloadTimeUtc = payloadTimeUtc;
        FrameId = frameId;
        DependenciesCount = dependenciesCount;
        EncodingFormat = frameEncodingFormats;
        m_isSourceStreamHasBFrames = isSourceStreamHasBFrames;
    }

    public FrameInfo(DateTime payloadTimeUtc, FrameId frameId, int dependenciesCount, FrameEncodingFormats frameEncodingFormats)
        : this(payloadTimeUtc, frameId, dependenciesCount, frameEncodingFormats, false)
    {
    }

    public FrameInfo(DateTime payloadTimeUtc, int dependenciesCount)
        : this(payloadTimeUtc, default(FrameId), dependenciesCount, FrameEncodingFormats.H264_I, false)
    {
    }

    public bool HasBFrames
    {
        // A null flag can only come in through the full constructor, and it reads as false.
        get { return m_isSourceStreamHasBFrames.GetValueOrDefault(); }
        set { m_isSourceStreamHasBFrames = value; }
    }
}
