/*
 * Carries a frame reference and its frame type together with the request id from DataWithReqId, as
 * the reply to a preview frame search.
 */
using Gardalor;
using Gardalor.Archiving;
using CommonTools;
using System;

/// <summary>
/// Параметры для возврата реузльтата обработки SearchPreviewFrame.
/// </summary>
public class FrameDataWithReqId : DataWithReqId
{
    public Gardalor.RealTimeFrameProviding.FrameRef frame;
    public FrameTypes FrameType;

    public FrameDataWithReqId(Guid reqId, FrameTypes frameType, Gardalor.RealTimeFrameProviding.FrameRef frame)
        : base(reqId)
    {
        this.frame =  frame;
        this.FrameType = frameType;
    }
}
