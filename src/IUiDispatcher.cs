using System.Threading;

public interface IUiDispatcher
{
    void Start();
    void Start(string name);
    void Stop();
    void Post(SendOrPostCallback callback, object state);
}
