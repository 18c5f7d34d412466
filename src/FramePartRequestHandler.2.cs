/*
 * Delegate returning a frame part link and a status for a request id through out parameters.
 */
using Gardalor.Archiving;

public delegate void FramePartRequestHandler(System.Guid reqId, out FramePartLink link, out ArchiveFramePartResultStatus operationStatus);
