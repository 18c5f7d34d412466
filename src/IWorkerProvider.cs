/// <summary>
/// Hands out an IAsyncWorker through its single method.
/// </summary>
public interface IWorkerProvider {
	IAsyncWorker GetAsyncWorker();
}
