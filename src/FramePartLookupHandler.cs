/*
 * Delegate shape for a lookup keyed by a request Guid that hands back both a FramePartLink and a
 * status through out parameters.
 */
using System;
using Gardalor.Archiving;

public delegate void FramePartLookupHandler( Guid reqId, out FramePartLink link, out ArchiveFramePartResultStatus operationStatus );
