/*
 * Declares a tracking search over a time window. It fetches archive frame samples into a caller's
 * list, given camera exception ids, then processes samples and reports them through events.
 */
using System;
using System.Collections.Generic;

public interface TrackingSearchHandle
{
	DateTime StartTime { get; set; }
	DateTime EndTime { get; set; }

	bool FetchSamples( DateTime fromTime, DateTime toTime,
		List<IArchiveFrameInfo> samples, List<Guid> cameraExceptionIds );

	IArchiveFrameInfo Sample { get; }
	event Action<IArchiveFrameInfo> SampleReceived;
	event _7xKFBzxLaIgFUNOorlpLsEtCTA SampleStatusChanged;

	IMotionObjectInfo ProcessSample( IArchiveFrameInfo sample );
	List<Guid> GetSampleIds();
	void ClearSamples();
}
