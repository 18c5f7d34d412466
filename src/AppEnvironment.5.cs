/*
 * Reports where the running program lives and whether it runs under a test host, keeping the
 * answers in static fields. IsTestRun is worked out once from the host path unless SetTestRun sets
 * it first. During tests ExecutablePath points at the executing assembly instead. The directory
 * and name derive from that path and are cached on first read, so a later SetTestRun does not
 * change them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

public static class AppEnvironment
{
	public const string ProductName = "Macroscop";

	private static bool? _isTestRun;

	public static bool IsOverrideEnabled = false;

	private static string _executablePath = "";

	private static string _executableDirectory = "";

	private static string _executableName = "";

	public static bool IsTestRun
	{
		get
		{
			if (_isTestRun.HasValue)
			{
				return _isTestRun.Value;
			}
			// Upper-casing the path makes the marker match case-insensitive.
			if (Application.ExecutablePath.ToUpper().Contains("NUNIT") || Application.ExecutablePath.ToUpper().Contains("RESHARPER"))
			{
				_isTestRun = true;
			}
			else
			{
				string fileName = Path.GetFileName(Application.ExecutablePath);
				_isTestRun = fileName == "QTAgent32.exe";
			}
			return _isTestRun.Value;
		}
	}

	public static void SetTestRun(bool value)
	{
		_isTestRun = value;
	}

	public static string ExecutablePath
	{
		get
		{
			if (_executablePath == "")
			{
				_executablePath = Application.ExecutablePath;
			}
			// This branch is re-evaluated on every call and bypasses the cached host path.
			if (IsTestRun)
			{
				UriBuilder uriBuilder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
				return Uri.UnescapeDataString(uriBuilder.Path);
			}
			return _executablePath;
		}
	}

	public static string ExecutableDirectory
	{
		get
		{
			if (_executableDirectory == "")
			{
				_executableDirectory = Path.GetDirectoryName(ExecutablePath);
			}
			return _executableDirectory;
		}
	}

	public static string ExecutableName
	{
		get
		{
			if (_executableName == "")
			{
				_executableName = Path.GetFileNameWithoutExtension(ExecutablePath);
			}
			return _executableName;
		}
	}
}
