/// <summary>
/// Makes the work queues that run background operations one after another
/// (IServerFacade.GetWorkQueueFactory, AppHelpers.ActiveConfigurator).
/// </summary>
public interface IWorkQueueFactory
{
	IAsyncWorkQueue CreateWorkQueue();
}
