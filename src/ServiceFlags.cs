/// <summary>
/// Флаги состояния службы.
/// </summary>
public class ServiceFlags : Gardalor.IService, IServiceState
{
	/// <summary>
	/// The four flags are independent, since no setter changes another one, so running, paused and
	/// stopped can all be true at once.
	/// </summary>
	private bool isRunning;

	private int retryCount;

	private bool isPaused;

	private bool isStopped;

	public bool GetIsRunning()
	{
		return isRunning;
	}

	public void SetIsRunning(bool value)
	{
		isRunning = value;
	}

	public int GetRetryCount()
	{
		return retryCount;
	}

	/// <summary>
	/// Stores any value as given, zero or negative included; nothing in this class increments or
	/// resets the count.
	/// </summary>
	public void SetRetryCount(int value)
	{
		retryCount = value;
	}

	public bool GetIsPaused()
	{
		return isPaused;
	}

	public void SetIsPaused(bool value)
	{
		isPaused = value;
	}

	public bool GetIsStopped()
	{
		return isStopped;
	}

	public void SetIsStopped(bool value)
	{
		isStopped = value;
	}
}
