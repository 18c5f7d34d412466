public interface IRecordingControl2
{
	void StartRecording();

	void StopRecording();
}
