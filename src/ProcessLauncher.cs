using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

public class ProcessLauncher
{

    /// <summary>
    /// Restarts the server executable with the arguments this process received, leaving out its own
    /// executable path.
    /// </summary>
    public static void StartServerProcessWithCommandLine()
    {
        try
        {
            var arguments = GetCurrentCommandLineArguments();

            // Unlike the guardian, the server is started with default window settings, not hidden.
            Process.Start(new ProcessStartInfo(GetServerPath(), arguments));
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "start serverg process with same arguments");
            // Logged and then rethrown so the caller still sees the failure.
            throw;
        }
    }

    public static void StartGuardianProcessWithCommandLine()
    {
        try
        {
            var arguments = GetCurrentCommandLineArguments();
            StartHiddenProcess(GetGuardianPath(), arguments);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "start guardian process with same arguments");
            throw;
        }
    }

    public static void StartGuardianProcess()
    {
        StartHiddenProcess(GetGuardianPath());
    }

    static void StartHiddenProcess(string startPath, string arguments)
    {
        if (startPath == null)
        {
            throw new ArgumentNullException("startPath");
        }

        if (arguments == null)
        {
            throw new ArgumentNullException("arguments");
        }

        StartHiddenProcess(new ProcessStartInfo(startPath, arguments));
    }

    static void StartHiddenProcess(string startPath)
    {
        if (startPath == null)
        {
            throw new ArgumentNullException("startPath");
        }

        StartHiddenProcess(new ProcessStartInfo(startPath));
    }

    /// <summary>
    /// UseShellExecute is true, so the launch goes through the shell and the window style applies;
    /// the Process object is disposed right away, and the child keeps running.
    /// </summary>
    static void StartHiddenProcess(ProcessStartInfo startInfo)
    {
        using (var process = new Process())
        {
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.CreateNoWindow = true;
            startInfo.UseShellExecute = true;
            process.StartInfo = startInfo;
            process.Start();
        }
    }

    static string GetGuardianPath()
    {
        return Path.Combine(AppEnvironment.ExecutableDirectory, ComponentNames.GuardianComponentName);
    }

    static string GetServerPath()
    {
        return Path.Combine(AppEnvironment.ExecutableDirectory, ComponentNames.BaseComponentName);
    }

    static string GetCurrentCommandLineArguments()
    {
        return JoinCommandLineArguments(Environment.GetCommandLineArgs());
    }

    /// <summary>
    /// Skips element 0, which is the executable path. For example, {"app.exe","-a","b"} gives "-a
    /// b", and a single-element array gives an empty string.
    /// </summary>
    static string JoinCommandLineArguments(string[] environmentCommandLineArgs)
    {
        if (environmentCommandLineArgs == null)
        {
            throw new ArgumentNullException("environmentCommandLineArgs");
        }

        var res = string.Empty;
        // Any() is only a guard; the loop starting at index 1 does the real filtering.
        if (environmentCommandLineArgs.Any())
        {
            var isFirst = true;
            for (var i = 1; i < environmentCommandLineArgs.Length; i++)
            {
                if (!isFirst)
                {
                    res += " ";
                }

                // An argument holding spaces, tabs or quotes is quoted, so it reaches the restarted
                // process whole.
                res += ProgramProcessHelper.QuoteArgument(environmentCommandLineArgs[i]);
                isFirst = false;
            }
        }

        // Each joined command line is written to the application log.
        LogHost.ApplicationLogger.LogInfo(res);

        return res;
    }
}
