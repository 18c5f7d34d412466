/*
 * Worker contract with plain and named Start, Stop, and Post of a callback with its state.
 */
using System.Threading;
using Gardalor;

public interface IAsyncWorker {
	void Start();
	void Start(string name);
	void Stop();
	void Post(SendOrPostCallback callback, object state);
}
