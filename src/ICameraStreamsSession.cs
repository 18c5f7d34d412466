using Gardalor;

/// <summary>
/// The camera streams service a setup registers (CameraStreamsService, CameraStreamsMonitor); both
/// clear their collected stream state through ResetState.
/// </summary>
public interface ICameraStreamsSession : IService
{
	void ResetState();
}
