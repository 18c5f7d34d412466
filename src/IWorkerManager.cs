/// <summary>
/// Starts and stops the workers it manages together.
/// </summary>
public interface IWorkerManager
{
	void StartWorkers();
	void StopWorkers();
}
