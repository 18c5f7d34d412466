using System;

namespace Gardalor.ControllerStatusCollection
{
	/// <summary>
	/// A worker that a service runs (IServiceStatusProvider.CreateStatusCollector): started and
	/// stopped by its owner, it reports its progress, start, stop and failure.
	/// </summary>
	public interface IRunnableTask
	{
		void Start();
		void Stop();
		event EventHandler ProgressChanged;
		event EventHandler Started;
		event EventHandler Stopped;
		event EventHandler Failed;
	}
}
