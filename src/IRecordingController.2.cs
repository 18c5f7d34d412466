/*
 * Declares starting normal or forced recording, setting pre-record time, and clearing the
 * recording queue.
 */
using Gardalor;

public interface IRecordingController
{
	void StartRecording( RecordInitiatorTypes type, bool available, int channelsCount );
	void StartForcedRecording( RecordInitiatorTypes type, bool available, int channelsCount );
	void SetPreRecordSeconds( int visibleChannelsCount );
	void ClearRecordingQueue();
}
