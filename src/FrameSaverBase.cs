/*
 * Routes each exported frame to a subclass writer by kind and reports progress through an optional
 * callback. The static factory picks the subclass from the export type. SaveFrame drops frames
 * until the first I-frame or MJPEG frame arrives. After that, sound frames are checked against the
 * export start and handed on. Video results are passed back, with the callback raised on end of
 * processing and on throttled non-P frames. Dispose sends a final end notification with a null
 * frame and an empty channel id before the callback is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;


abstract class FrameSaverBase : IDisposable
{
	bool _endProcessing;

	/// <summary>
	/// Словарь, где ключ - идентификатор камеры, а значение - её имя.
	/// </summary>
	protected readonly Dictionary<Guid, string> ChannelToName;

	/// <summary>
	/// Subclasses increment this field after a successful write, and VideoFramesSaved exposes it.
	/// </summary>
	protected int _videoFramesSaved;

	/// <summary>
	/// Tick stamp passed by reference to TimeUtils.RestartIfTimeOver with 1000, so that progress
	/// callbacks for ordinary frames are throttled.
	/// </summary>
	int _prevTicks;

	/// <summary>
	/// Was first video frame processed.
	/// </summary>
	bool _firstFrameProcessed;

	Action<RawFrameWrapper, Guid, int, bool> _onRepresentVideoFrame;

	protected readonly ArchiveExportParameters exportParameters;

	/// <summary>
	/// Процедура записи очередного видеокадра.
	/// Реализуется конкретным классом.
	/// </summary>
	protected abstract SaveFrameStatus ExportVideoFrame(FrameRef frame);

	/// <summary>
	/// Процедура записи очередного звукового кадра.
	/// Сам процесс сохранения зависит от контекста наследуемого класса.
	/// </summary>
	protected abstract SaveFrameStatus ExportSoundFrame(FrameRef frame);

	public bool EndProcessing
	{
		get { return _endProcessing; }
		// The value is OR-ed in, so once the flag is true it stays true, and assigning false has
		// no effect.
		protected set { _endProcessing |= value; }
	}

	protected FrameSaverBase(
		Dictionary<Guid, string> channelToName, 
		ArchiveExportParameters archiveExportParameters, 
		Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame)
	{
		ChannelToName = channelToName;
		_onRepresentVideoFrame = onRepresentVideoFrame;
		exportParameters = archiveExportParameters;
	}

	public static FrameSaverBase CreateArchiveExportFrameSaver(
		IFrameFactoryService frameDecodingService, PolicySyncArchiveDecoder syncDecoder, ISoundFrameProvider soundFrameConverter, Dictionary<Guid, string> channelToName, 
		ArchiveExportParameters archiveExportParameters,
		Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame)
	{
		switch (archiveExportParameters.ExportType)
		{
			case ExportType.Mcm:
				return new ArchiveExportMcm(frameDecodingService, channelToName, archiveExportParameters, onRepresentVideoFrame);
			case ExportType.Mp4:
				return new Mp4FrameSaver(syncDecoder, soundFrameConverter, channelToName, archiveExportParameters, onRepresentVideoFrame);
			case ExportType.Avi:
				return new AviExport(syncDecoder, soundFrameConverter, channelToName, archiveExportParameters, onRepresentVideoFrame);
			default:
				// Any export type other than Mcm, Mp4 or Avi is rejected here.
				throw new ArgumentOutOfRangeException("ExportType");
		}
	}

	/// <summary>
	/// Количество сохраненных в текущей серии кадров.
	/// </summary>
	public int VideoFramesSaved { get { return _videoFramesSaved; } }

	/// <summary>
	/// previousVideoFramesSaved is added to this saver's count in every callback, so 120 frames
	/// from an earlier series plus 30 here is reported as 150.
	/// </summary>
	public SaveFrameStatus SaveFrame(FrameRef frame, int previousVideoFramesSaved = 0)
	{
		if (ShouldSkipFrame(frame))
		{
			// Skipped frames report Success, so the caller keeps feeding frames. Sound frames also
			// pass through this gate.
			return SaveFrameStatus.Success;
		}

		if (frame.FrameWrapper.IsSoundFrame())
		{
			// The timestamp of the last frame in the dependency chain is compared with the export
			// begin time.
			if (frame.FrameWithDepends.Last().TimeStamp < exportParameters.Begin)
			{
				return SaveFrameStatus.Error;
			}

			return ExportSoundFrame(frame);
		}

		SaveFrameStatus saveFrameStatus = ExportVideoFrame(frame);

		RawFrameWrapper mainFrame = frame.FrameWrapper;

		if (saveFrameStatus == SaveFrameStatus.EndProcessing)
		{
			// EndProcessing from the writer is reported once with the end flag set and then turned
			// into Success for the caller.
			RaiseOnRepresentVideoFrame(mainFrame, frame.SrcId, previousVideoFramesSaved + VideoFramesSaved, true);
			return SaveFrameStatus.Success;
		}

		// P-frames never trigger a progress callback on this path.
		if (!mainFrame.IsPFrame() && TimeUtils.RestartIfTimeOver(ref _prevTicks, 1000d))
		{
			RaiseOnRepresentVideoFrame(mainFrame, frame.SrcId, previousVideoFramesSaved + VideoFramesSaved, false);
		}

		return saveFrameStatus;
	}

	private bool ShouldSkipFrame(FrameRef frame)
	{
		if (_firstFrameProcessed)
		{
			return false;
		}
		// The first frame that qualifies latches the flag. From then on every frame passes,
		// P-frames included.
		if (frame.FrameWrapper.IsIFrame() || frame.FrameWrapper.IsMjpeg())
		{
			_firstFrameProcessed = true;
			return false;
		}
		return true;
	}

	protected virtual void DisposeInternal(bool disposing)
	{
		if (disposing)
		{
			_onRepresentVideoFrame = null;
		}
	}

	public void Dispose()
	{
		// Handlers must accept a null frame, because this end notification is sent before
		// DisposeInternal clears the callback.
		_onRepresentVideoFrame?.Invoke(null, Guid.Empty, 0, true);
		DisposeInternal(true);
		GC.SuppressFinalize(this);
	}

	protected void RaiseOnRepresentVideoFrame(RawFrameWrapper frame, Guid channelId, int videoFramesSaved, bool endProcessing)
	{
		Action<RawFrameWrapper, Guid, int, bool> handler = _onRepresentVideoFrame;
		if (handler != null)
		{
			handler(frame, channelId, videoFramesSaved, endProcessing);
		}
	}
}
