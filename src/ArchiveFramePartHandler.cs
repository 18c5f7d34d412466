/*
 * Callback type that returns a frame-part link and result status for a request id.
 */
using System;

public delegate void ArchiveFramePartHandler(Guid reqId, out Gardalor.Archiving.FramePartLink link, out Gardalor.Archiving.ArchiveFramePartResultStatus operationStatus);
