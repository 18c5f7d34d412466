/// <summary>
/// Holds a service's mutable run state as private fields, each exposed through a getter and setter
/// pair: an enabled flag, a worker count, a pause flag and a stop request. The setters store values
/// exactly as given, so a negative worker count, or a paused but disabled service, is kept as is.
/// </summary>
public class ServiceState : Gardalor.IService, IServiceState
{
	private bool _enabled;

	[System.Runtime.CompilerServices.SpecialName]
	public bool GetEnabled()
	{
		return _enabled;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetEnabled(bool value)
	{
		_enabled = value;
	}

	private int _workerCount;

	[System.Runtime.CompilerServices.SpecialName]
	public int GetWorkerCount()
	{
		return _workerCount;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetWorkerCount(int value)
	{
		_workerCount = value;
	}

	private bool _paused;

	[System.Runtime.CompilerServices.SpecialName]
	public bool GetPaused()
	{
		return _paused;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetPaused(bool value)
	{
		_paused = value;
	}

	private bool _stopRequested;

	[System.Runtime.CompilerServices.SpecialName]
	public bool GetStopRequested()
	{
		return _stopRequested;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetStopRequested(bool value)
	{
		_stopRequested = value;
	}
}
