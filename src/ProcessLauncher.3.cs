/*
 * Starts companion programs from the executable's directory, either with this process's
 * command-line arguments or with none. The argument string is rebuilt from
 * Environment.GetCommandLineArgs without the program path, and each argument is quoted. Programs
 * launched through StartProgram run hidden with shell execution. The two starters that forward
 * arguments log any failure and rethrow it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

public class ProcessLauncher
{
	public static void StartServerProcess()
	{
		try
		{
			var args = GetEnvironmentCommandLineArgsStr();
			// Unlike the other starters, this launches ProductBaseName with default
			// ProcessStartInfo settings rather than the hidden-window setup.
			Process.Start(new ProcessStartInfo(GetGuardProgramFilePath(), args));
		}
		catch (Exception exception)
		{
			ErrorLogger.LogHandledExceptionEx(exception, "start serverg process with same arguments");
			throw;
		}
	}

	/// <summary>
	/// Стартует гвард процесс с теми же аргументами что и видосервер.
	/// </summary>
	public static void StartGuardianProcess()
	{
		try
		{
			var args = GetEnvironmentCommandLineArgsStr();
			StartProgram(GetGuardProgramFilePathUnixLike(), args);
		}
		catch (Exception exception)
		{
			ErrorLogger.LogHandledExceptionEx(exception, "start guardian process with same arguments");
			throw;
		}
	}

	public static void StartClearGuardProcessUnixLike()
	{
		StartProgram(GetGuardProgramFilePathUnixLike());
	}

	private static void StartProgram(string startPath, string arguments)
	{
		if (startPath == null)
			throw new ArgumentNullException("startPath");
		if (arguments == null)
			throw new ArgumentNullException("arguments");

		StartProgram(new ProcessStartInfo(startPath, arguments));
	}

	private static void StartProgram(string startPath)
	{
		if (startPath == null)
			throw new ArgumentNullException("startPath");

		StartProgram(new ProcessStartInfo(startPath));
	}

	/// <summary>
	/// Стартует указанный процесс
	/// </summary>
	private static void StartProgram(ProcessStartInfo info)
	{
		// Disposing the Process only releases its handle, and the started program keeps running;
		// the caller's ProcessStartInfo is changed in place.
		using (var p = new Process())
		{
			info.WindowStyle = ProcessWindowStyle.Hidden;
			info.CreateNoWindow = true;
			info.UseShellExecute = true;
			p.StartInfo = info;
			p.Start();
		}
	}

	private static string GetGuardProgramFilePathUnixLike()
	{
		return Path.Combine(AppEnvironment.ExecutableDirectory, ProductNames.GuardianServiceName);
	}

	private static string GetGuardProgramFilePath()
	{
		return Path.Combine(AppEnvironment.ExecutableDirectory, ProductNames.ProductBaseName);
	}

	private static string GetEnvironmentCommandLineArgsStr()
	{
		return ConcatenateCommandLineArgs(Environment.GetCommandLineArgs());
	}

	private static string ConcatenateCommandLineArgs(string[] environmentCommandLineArgs)
	{
		if (environmentCommandLineArgs == null)
			throw new ArgumentNullException("environmentCommandLineArgs");

		var res = String.Empty;

		//исключаем 1 эл-т - путь к процессу, который должен обращаться к гварду
		if (environmentCommandLineArgs.Any())
		{
			var isFirst = true;
			// Index 0 is the program path and is skipped; e.g. [path, a, b] gives
			// QuoteArgument(a), a space, then QuoteArgument(b), and a lone path gives an empty
			// string.
			for (int i = 1; i < environmentCommandLineArgs.Length; i++)
			{
				if (!isFirst) res += " ";
				res += ProgramProcessHelper.QuoteArgument(environmentCommandLineArgs[i]);
				isFirst = false;
			}
		}

		ErrorLogger.Instance.LogInfo(res);

		return res;
	}
}
