/// <summary>
/// Hands out the service thread that ApplicationHost starts once and that timers post their ticks
/// to.
/// </summary>
internal class RunnableServiceProvider : IConfigProvider
{
	public IRunnableService GetRunnableService()
	{
		return new DispatcherThread();
	}
}
