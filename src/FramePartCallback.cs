/// <summary>
/// Callback that, given a request id, outputs a frame part link and an archive operation status.
/// </summary>
public delegate void FramePartCallback(System.Guid reqId, out Gardalor.Archiving.FramePartLink link, out Gardalor.Archiving.ArchiveFramePartResultStatus operationStatus);
