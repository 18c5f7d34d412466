/*
 * Delegate for handlers that take a request id and hand back frames, a link and a status, all
 * through out parameters.
 */
using System;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

public delegate void FramePartRequestHandler(Guid reqId, out FrameRef frames, out FramePartLink link, out ArchiveFramePartResultStatus operationStatus);
