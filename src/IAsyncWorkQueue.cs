/*
 * Work queue with named and unnamed enqueue, a run call, and posting of a callback with its state.
 */
using System.Threading;

public interface IAsyncWorkQueue
{
    void Enqueue();

    void Enqueue(string name);

    void Run();

    void PostToContext(SendOrPostCallback callback, object state);
}
