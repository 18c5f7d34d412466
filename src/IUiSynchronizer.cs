using System.Threading;

/// <summary>
/// Marshals callbacks onto a UI synchronization context; Send follows SendOrPostCallback and
/// SynchronizationContext.Send semantics.
/// </summary>
public interface IUiSynchronizer
{
    void Start();
    void Start(string serverName);
    void Shutdown();
    void Send(SendOrPostCallback action, object state);
}
