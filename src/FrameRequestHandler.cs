/*
 * Callback that maps a request Guid to frames, a frame part link and a result status, all returned
 * through out parameters that every implementation must assign.
 */
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

public delegate void FrameRequestHandler(
        System.Guid reqId,
        out FrameRef frames,
        out FramePartLink link,
        out ArchiveFramePartResultStatus operationStatus);
