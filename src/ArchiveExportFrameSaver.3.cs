/*
 * Receives archive frames one at a time through SaveFrame, which sends sound frames to
 * ExportSoundFrame and video frames to ExportVideoFrame; derived classes implement both.
 * CreateArchiveExportFrameSaver chooses the derived class: the raw-export flag selects
 * DirectArchiveExportFrameSaver, and otherwise an AVI saver is built with a synchronous decoder.
 * Before every frame, SplitFileIfTooLarge lets the subclass roll its output over. After a video
 * frame, a progress callback may be raised with a running saved-frame count, and Dispose clears
 * that callback so no further notifications fire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Archiving.ArchiveExport;

internal abstract class ArchiveExportFrameSaver : IDisposable
{
	protected readonly Dictionary<Guid, string> channelToName;
	protected int videoFramesSaved;
	private int _tickCount;
	/// <summary>
	/// Progress callback taking the frame, the source channel and the running saved count.
	/// ReleaseResources nulls it, which silences RaiseOnRepresentVideoFrame.
	/// </summary>
	private Action<RawFrameWrapper, Guid, int> _onRepresentVideoFrame;
	protected readonly AviExportSettings archiveExportParameters;

	protected abstract SaveFrameStatus ExportVideoFrame(FrameRef frame);
	protected abstract SaveFrameStatus ExportSoundFrame(FrameRef frame);

	protected ArchiveExportFrameSaver(
		Dictionary<Guid, string> channelToName,
		AviExportSettings archiveExportParameters,
		Action<RawFrameWrapper, Guid, int> onRepresentVideoFrame)
	{
		this.channelToName = channelToName;
		_onRepresentVideoFrame = onRepresentVideoFrame;
		this.archiveExportParameters = archiveExportParameters;
	}

	public static ArchiveExportFrameSaver CreateArchiveExportFrameSaver(
		IFrameFactory frameDecodingService,
		Dictionary<Guid, string> channelToName,
		AviExportSettings archiveExportParameters,
		Action<RawFrameWrapper, Guid, int> onRepresentVideoFrame)
	{
		if (archiveExportParameters.IsRawExport)
		{
			return new DirectArchiveExportFrameSaver(frameDecodingService, channelToName, archiveExportParameters, onRepresentVideoFrame);
		}

		return new AviExportFrameSaver(frameDecodingService.CreateSyncDecoder(false), frameDecodingService.GetHardwareInfo(), channelToName, archiveExportParameters, onRepresentVideoFrame);
	}

	public int PreviousVideoFramesSaved
	{
		// Subclasses increment videoFramesSaved on each written video frame; this property exposes
		// that count.
		get { return videoFramesSaved; }
	}

	protected virtual void SplitFileIfTooLarge()
	{ }

	public SaveFrameStatus SaveFrame(FrameRef frame, int previousVideoFramesSaved = 0)
	{
		SplitFileIfTooLarge();

		if (frame.FrameWrapper.IsSoundFrame())
		{
			// The timestamp compared is that of the last entry in FrameWithDepends. A sound frame
			// earlier than ExportFromTime returns Error and never reaches ExportSoundFrame.
			if (frame.FrameWithDepends.Last().TimeStamp < archiveExportParameters.ExportFromTime)
			{
				return SaveFrameStatus.Error;
			}

			return ExportSoundFrame(frame);
		}

		var result = ExportVideoFrame(frame);

		var rawFrame = frame.FrameWrapper;
		// P-frames never raise the callback. Other frames raise it only when
		// RateLimiter.EnoughTimeFrom, given the stored tick count and 1000, returns true.
		if (!rawFrame.IsPFrame() && RateLimiter.EnoughTimeFrom(ref _tickCount, 1000))
		{
			// The reported count is the caller's offset plus this saver's own count; for example,
			// an offset of 100 with 20 frames saved here reports 120.
			RaiseOnRepresentVideoFrame(rawFrame, frame.SrcId, previousVideoFramesSaved + PreviousVideoFramesSaved);
		}

		return result;
	}

	protected virtual void ReleaseResources(bool disposing)
	{
		if (disposing)
		{
			_onRepresentVideoFrame = null;
		}
	}

	public void Dispose()
	{
		// Не менять. Чистим ресурсы.
		ReleaseResources(true);

		//запрет вызова финализатора. Это вызывает Dispose. Т.к. Dispose вызван, то финализатор объекта не требуется.
		GC.SuppressFinalize(this);
	}

	protected void RaiseOnRepresentVideoFrame(RawFrameWrapper frame, Guid channelId, int videoFramesSaved)
	{
		// Copying the handler to a local means the null check and the call use the same reference.
		var handler = _onRepresentVideoFrame;
		if (handler != null)
		{
			handler(frame, channelId, videoFramesSaved);
		}
	}
}
