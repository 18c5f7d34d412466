/*
 * Delegate that takes a request id and returns a frame-part link and a status through out
 * parameters.
 */
using System;
using Gardalor.Archiving;

public delegate void FramePartRequestHandler(Guid reqId, out FramePartLink link, out ArchiveFramePartResultStatus operationStatus);
