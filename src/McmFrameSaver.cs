/*
 * Writes exported frames into one output file, the first of FilePaths, through a single frame
 * writer, tagging each frame with its channel id and name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Archiving;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Формат .mcm
/// </summary>
class McmFrameSaver : ArchiveExportFrameSaver {
    private readonly IFrameWriter frameWriter;

    public McmFrameSaver(Dictionary<Guid, string> channelToName, ArchiveExportParameters archiveExportParameters, Action<RawFrameWrapper, Guid, int> onRepresentVideoFrame)
        : base(channelToName, archiveExportParameters, onRepresentVideoFrame) {
        frameWriter = new ArchiveFrameWriter2(exportParameters.FilePaths.First(), true);
    }

    protected override SaveFrameStatus ExportVideoFrame(FrameRef frame) {
        RotationModes rotationMode = RotationModes.Unchanged;
        // The last matching channel's rotation applies; with no match the frame is written
        // unchanged.
        foreach (var channel in exportParameters.ExportingChannels) {
            if (channel.Id == frame.SrcId) {
                rotationMode = channel.RotationMode;
            }
        }
        var result = frameWriter.WriteFrame(true, frame.FrameWithDepends, rotationMode, frame.SrcId, channelNames[frame.SrcId], true);
        // Only video frames written with Ok are counted.
        if (result == SaveFrameStatus.Ok) videoFrameCount = VideoFramesSaved + 1;
        return result;
    }

    protected override SaveFrameStatus ExportSoundFrame(FrameRef frame) {
        // Sound frames are written without rotation and are not counted.
        return frameWriter.WriteFrame(false, frame.FrameWithDepends, RotationModes.Unchanged, frame.SrcId, channelNames[frame.SrcId], true);
    }

    protected override void ReleaseResources(bool disposing) {
        base.ReleaseResources(disposing);
        // The writer is closed only on the disposing path.
        if (disposing) CloseWriter();
    }

    private void CloseWriter() {
        GC.Collect();
        frameWriter.Close();
    }
}
