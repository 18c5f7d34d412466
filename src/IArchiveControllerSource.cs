public interface IArchiveControllerSource
{
    IWorkerControl GetArchiveController();
}
