/*
 * Disposable recording control that also acts as an archive frame source, with start, stop and
 * state queries.
 */
using System;

internal interface IRecordingController : IDisposable, IArchiveFrameSource
{
	bool IsRecording();
	void StartRecording(double? duration = null);
	void StopRecording();
	bool IsPaused();
	bool IsStopped();
}
