public interface IFrameStoreProvider
{
    IWorkerThread GetFrameStore();
}
