/*
 * Writes exported archive frames into one MCM file through a single writer created over the first
 * file named in the export parameters. Video frames carry the rotation configured for their
 * channel. Sound frames are written with normal rotation. On disposal the base class first drops
 * its progress callback, and then the writer is closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;


class ArchiveExportMcm : FrameSaverBase
{
	private readonly IArchiveFrameWriter _simpleArchiveExportMcm;

	public ArchiveExportMcm(IFrameFactoryService frameDecodingService, Dictionary<Guid, string> channelToName, ArchiveExportParameters archiveExportParameters, Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame)
		:
			base(channelToName, archiveExportParameters, onRepresentVideoFrame)
	{
		// `Files.First()` throws InvalidOperationException when the file list is empty, so
		// construction needs at least one target file.
		_simpleArchiveExportMcm = new McmFileWriter(frameDecodingService, exportParameters.Files.First(), true);
	}

	protected override SaveFrameStatus ExportVideoFrame(FrameRef frame)
	{
		RotationModes rotation = default(RotationModes);

		// The loop never breaks, so if two entries share the source id the later entry's rotation
		// is used; with no match the default RotationModes value stays.
		foreach (CameraRotationConfig props in exportParameters.Channels)
		{
			if (props.Id == frame.SrcId)
			{
                rotation = props.RotationMode;
			}
		}

		// The ChannelToName indexer throws KeyNotFoundException for a source id that has no name
		// entry.
		SaveFrameStatus status = _simpleArchiveExportMcm.WriteFrame(true, frame.FrameWithDepends, rotation, frame.SrcId, ChannelToName[frame.SrcId], true);

		if (status == SaveFrameStatus.Success)
		{
			// Only successful writes are counted, and this count is what the base class reports in
			// its progress callbacks.
			_videoFramesSaved = VideoFramesSaved + 1;
		}

		return status;
	}

	protected override SaveFrameStatus ExportSoundFrame(FrameRef frame)
	{
		return _simpleArchiveExportMcm.WriteFrame(false, frame.FrameWithDepends, RotationModes.Normal, frame.SrcId, ChannelToName[frame.SrcId], true);
	}

	protected override void DisposeInternal(bool disposing)
	{
		base.DisposeInternal(disposing);

		if (disposing)
		{
			DisposeManagement();
		}
	}

	private void DisposeManagement()
	{
		GC.Collect();
		_simpleArchiveExportMcm.Close();
	}
}
