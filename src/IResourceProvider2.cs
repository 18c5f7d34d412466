public interface IResourceProvider2
{
    IDispatcherWorker GetDispatcherWorker();
}
