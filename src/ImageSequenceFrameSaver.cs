/*
 * Saves each frame as an image through one ImageFileWriter built from the first export label.
 * Video frames are written with the rotation mode of their matching channel config, and each
 * successful write adds to the saved count. Sound frames go to the same writer with the video flag
 * false and are not counted. Disposing closes the writer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

internal class ImageSequenceFrameSaver : ArchiveExportFrameSaver
{
    private readonly IFrameArchiveWriter _writer;

    public ImageSequenceFrameSaver(IFrameFactory frameDecodingService, Dictionary<Guid, string> channelToName, ArchiveExportParameters archiveExportParameters, Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame)
        : base(channelToName, archiveExportParameters, onRepresentVideoFrame)
    {
        // First() throws if no labels are set.
        _writer = new ImageFileWriter(frameDecodingService, exportParameters.labels.First(), true);
    }

    protected override SaveFrameStatus ExportVideoFrame(FrameRef frame)
    {
        RotationModes rotationMode = RotationModes.None;
        // The loop does not stop at a match, so if ids repeat the last matching channel wins; with
        // no match the rotation stays None.
        foreach (ChannelConfig channel in exportParameters.channels)
        {
            if (channel.Id == frame.SrcId)
            {
                rotationMode = channel.RotationMode;
            }
        }
        // The indexer throws KeyNotFoundException when SrcId has no name entry.
        SaveFrameStatus status = _writer.WriteFrame(true, frame.FrameWithDepends, rotationMode, frame.SrcId, _channelToName[frame.SrcId], true);
        if (status == SaveFrameStatus.Success)
        {
            framesWritten = FramesSaved + 1;
        }
        return status;
    }

    protected override SaveFrameStatus ExportSoundFrame(FrameRef frame)
    {
        return _writer.WriteFrame(false, frame.FrameWithDepends, RotationModes.None, frame.SrcId, _channelToName[frame.SrcId], true);
    }

    protected override void Dispose(bool disposing)
    {
        // The base runs first, clearing the progress callback before the writer is closed.
        base.Dispose(disposing);
        if (disposing)
        {
            CloseWriter();
        }
    }

    private void CloseWriter()
    {
        GC.Collect();
        _writer.Close();
    }
}
