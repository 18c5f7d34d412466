/*
 * Finds processes by name and machine through a filter value and an abstract lister whose
 * subclasses supply the actual lookup and process start. FindProcesses never throws: failures are
 * logged and become an empty array.
 */
using System.Diagnostics;

public struct ProcessFilter {
	private string _processName, _machineName;
	public string ProcessName { get { return _processName; } private set { _processName = value; } }
	public string MachineName { get { return _machineName; } private set { _machineName = value; } }
	public ProcessFilter( string processName ) : this( processName, AppEnvironment.ExecutableDirectory ) { }
	public ProcessFilter( string processName, string machineName ) {
		ProcessName = processName; MachineName = machineName;
	}
}

public abstract class ProcessLister:IProcessLauncher {
	public abstract void StartProcess( ProcessStartInfo startInfo );
	protected abstract Process[] GetProcesses( string machineName, string processName, bool isLocal );

	public Process[] FindProcesses( ProcessFilter filter ) {
		try {
			// A null or empty machine name selects the local lookup path.
			var isLocal = string.IsNullOrEmpty( filter.MachineName );
			return GetProcesses( filter.MachineName, filter.ProcessName, isLocal );
		} catch( System.Exception e ) {
			LogHost.LogException( e, "Error receiving a list of processes" );
		}
		// Reached only after an exception, so callers get an empty array instead of null.
		return new Process[ 0 ];
	}
}
