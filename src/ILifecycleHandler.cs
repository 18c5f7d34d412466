/// <summary>
/// Object with paired start and stop calls.
/// </summary>
public interface ILifecycleHandler
{
	void Start();
	void Stop();
}
