/*
 * Callback that, given a request id, hands back a frame part link and an archive result status
 * through out parameters.
 */
using System;
using Gardalor.Archiving;

public delegate void FramePartResultHandler(Guid reqId, out FramePartLink link, out ArchiveFramePartResultStatus operationStatus);
