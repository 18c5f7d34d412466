using System;
using Gardalor;

/// <summary>
/// Starts the server's self-diagnostics: the notifiers that need no channel input feed the issue
/// registry, whose distributor thread checks them each second and logs what they raise. They are
/// built as NotifierFactory builds them (CreateClockedNotifier, CreateTimedNotifier,
/// CreateStorageNotifier); the factory itself is out of the build with the channel stack.
/// </summary>
internal class SelfDiagnosticsLifecycle : IService, IServerLifecycle
{
	private readonly ISelfDiagnosticsReporter2 _reporter;

	public SelfDiagnosticsLifecycle(ISelfDiagnosticsReporter2 reporter)
	{
		_reporter = reporter;
	}

	public void StartServices()
	{
		AddSink(() => new TotalCpuMonitor(ApplicationHost.CoreServices.GetInterfaceMonitor(), new TimeComparer()));
		AddSink(() => new TotalMemoryMonitor(ApplicationHost.CoreServices.GetInterfaceMonitor(), new TimeComparer()));
		AddSink(() => new ApplicationCrashDetector(new FileTransactionManager(), new EventLogsFactory()));
		((IssueRegistryBase)_reporter).StartEventDistributor();
		SelfDiagnosticsLog.Logger.LogInfo("Self-diagnostics started");
	}

	public void StopServices()
	{
		_reporter.Dispose();
	}

	/// <summary>
	/// A notifier that can't be built is logged and left out, so the others still run.
	/// </summary>
	private void AddSink<T>(Func<T> createNotifier) where T : IReleasableResource
	{
		try
		{
			_reporter.AddSink(createNotifier());
		}
		catch (Exception exc)
		{
			SelfDiagnosticsLog.Logger.LogInfoException(exc, "Can't create the notifier " + typeof(T).Name);
		}
	}
}
