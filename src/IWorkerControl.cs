/*
 * Worker service with write-only configuration and enable setters that is fed archive events and
 * can be reset.
 */
using Gardalor;

public interface IWorkerControl : IService
{
    IRequestSender Configuration { set; }

    bool IsEnabled { set; }
    void ProcessArchiveEvent(ArchiveEventArgs args);
    void Reset();
}
