/// <summary>
/// Holds process-wide flags and lazily resolves where the running executable lives.
/// IsTestOrAgentProcess decides once, from the executable path, whether the process is a test
/// runner and caches that answer unless SetTestRunOverride replaces it. ExecutableFilePath switches
/// to the executing assembly's location in that case. ExecutableDirectory and ExecutableName derive
/// from ExecutableFilePath and cache their first result, so any override must be set before either
/// is read.
/// </summary>
public static class AppEnvironment
{
	public const string ProductName = "Brirarel";

	public static int CurrentSessionId = -1;

	public static bool IsRestartRequested = false;

	public static bool IsHostProcess
	{
		get
		{
			return ProcessHost.IsHosted();
		}
	}

	private static bool? _isTestRun;

	public static bool IsServiceMode;

	public static bool IsAgentMode;

	public static bool IsConfiguratorRunning;

	public static bool IsTestOrAgentProcess
	{
		get
		{
			if (_isTestRun.HasValue) {
				return _isTestRun.Value;
			}
			// Upper-casing makes these two checks case-insensitive, while the file-name comparison
			// below is exact and case-sensitive.
			if (System.Windows.Forms.Application.ExecutablePath.ToUpper().Contains("NUNIT") || System.Windows.Forms.Application.ExecutablePath.ToUpper().Contains("RESHARPER")) {
				_isTestRun = new bool?(true);
			} else {
				string fileName = System.IO.Path.GetFileName(System.Windows.Forms.Application.ExecutablePath);
				_isTestRun = new bool?(fileName == "QTAgent32.exe");
			}
			return _isTestRun.Value;
		}
	}

	public static void SetTestRunOverride(bool value)
	{
		_isTestRun = new bool?(value);
	}

	public static bool IsLegacyMode
	{
		get
		{
			return false;
		}
	}

	public static bool IsBrirarelExecutable
	{
		get
		{
			int num = ExecutableName.ToLowerInvariant().IndexOf("macrosco", System.StringComparison.Ordinal);
			int num2 = ExecutableName.ToLowerInvariant().IndexOf("acroscop", System.StringComparison.Ordinal);
			// True only when the second substring starts exactly one character after the first in
			// the lower-cased name, so their first occurrences overlap.
			return num >= 0 && num2 >= 0 && num2 - num == 1;
		}
	}

	public static bool IsLornelioExecutable
	{
		get
		{
			return ExecutableName.ToLowerInvariant().IndexOf("lornelio", System.StringComparison.Ordinal) >= 0;
		}
	}

	private static string _executableFilePath = "";

	public static string ExecutableFilePath
	{
		get
		{
			if (_executableFilePath == "") {
				_executableFilePath = System.Windows.Forms.Application.ExecutablePath;
			}
			if (IsTestOrAgentProcess) {
				// CodeBase is a file URI whose path part is unescaped, so %20 becomes a space;
				// this result is rebuilt on every read and never stored.
				System.UriBuilder uriBuilder = new System.UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
				return System.Uri.UnescapeDataString(uriBuilder.Path);
			}
			return _executableFilePath;
		}
	}

	private static string _executableDirectory = "";

	public static string ExecutableDirectory
	{
		get
		{
			if (_executableDirectory == "") {
				_executableDirectory = System.IO.Path.GetDirectoryName(ExecutableFilePath);
			}
			return _executableDirectory;
		}
	}

	private static string _executableName = "";

	public static string ExecutableName
	{
		get
		{
			if (_executableName == "") {
				_executableName = System.IO.Path.GetFileNameWithoutExtension(ExecutableFilePath);
			}
			return _executableName;
		}
	}
}
