using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

/// <summary>
/// Управление запуском серверного процесса и ActionGuardian
/// </summary>
public class ProgramProcessHelper
{
    /// <summary>
    /// Запуск серверного процесса из его пути с текущими аргументами
    /// </summary>
    public static void StartServerWithArguments()
    {
        try
        {
            var serverArguments = GetCurrentArguments();
            // Unlike the guardian, the server is not started through StartProcess, so the hidden
            // window settings do not apply to it.
            Process.Start(new ProcessStartInfo(GetServerPath(), serverArguments));
        }
        catch (Exception exc)
        {
            // A bare throw rethrows with the original stack trace after logging.
            LogHost.LogException(exc, "start serverg process with same arguments");
            throw;
        }
    }

    /// <summary>
    /// Запуск ActionGuardian из его пути с аргументами текущего процесса
    /// </summary>
    public static void StartGuardianWithArguments()
    {
        try
        {
            var serverArguments = GetCurrentArguments();
            StartProcess(GetGuardianPath(), serverArguments);
        }
        catch (Exception exc)
        {
            LogHost.LogException(exc, "start guardian process with same arguments");
            throw;
        }
    }

    /// <summary>
    /// Запуск ActionGuardian из его пути без аргументов
    /// </summary>
    public static void StartGuardian()
    {
        StartProcess(GetGuardianPath());
    }

    /// <summary>
    /// Запуск ActionGuardian из его пути с указанными аргументами
    /// </summary>
    private static void StartGuardianWithCustomArguments(string arguments)
    {
        if (arguments == null)
        {
            throw new ArgumentNullException("arguments");
        }

        StartProcess(GetGuardianPath(), arguments);
    }

    /// <summary>
    /// Запуск заданного процесса с указанными аргументами
    /// </summary>
    /// <param name="startPath">Путь к EXE</param>
    /// <param name="arguments">Аргументы командной строки</param>
    private static void StartProcess(string startPath, string arguments)
    {
        if (startPath == null)
        {
            throw new ArgumentNullException("startPath");
        }

        if (arguments == null)
        {
            throw new ArgumentNullException("arguments");
        }

        StartProcess(new ProcessStartInfo(startPath, arguments));
    }

    /// <summary>
    /// Запуск заданного процесса без аргументов
    /// </summary>
    /// <param name="startPath">Путь к EXE</param>
    private static void StartProcess(string startPath)
    {
        if (startPath == null)
        {
            throw new ArgumentNullException("startPath");
        }

        StartProcess(new ProcessStartInfo(startPath));
    }

    private static void StartProcess(ProcessStartInfo startInfo)
    {
        // Disposing the Process releases only the handle; the started process keeps running.
        using (var process = new Process())
        {
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.CreateNoWindow = true;
            // With UseShellExecute set, hiding the window depends on WindowStyle.
            startInfo.UseShellExecute = true;
            process.StartInfo = startInfo;
            process.Start();
        }
    }

    /// <summary>
    /// Путь к задаче "Action Guardian" в текущей папке
    /// </summary>
    private static string GetGuardianPath()
    {
        return Path.Combine(AppEnvironment.ExecutableDirectory, ProcessNames.GuardianProcessName);
    }

    /// <summary>
    /// Путь к серверному процессу в текущей папке
    /// </summary>
    private static string GetServerPath()
    {
        return Path.Combine(AppEnvironment.ExecutableDirectory, ProcessNames.BaseProcessName);
    }

    /// <summary>
    /// Аргументы командной строки для процесса (без имени исполняемого файла)
    /// </summary>
    private static string GetCurrentArguments()
    {
        // Element 0 is the program name, so joining starts at index 1.
        return JoinArguments(Environment.GetCommandLineArgs());
    }

    /// <summary>
    /// Аргументы командной строки для процесса (без имени исполняемого файла)
    /// </summary>
    private static string JoinArguments(string[] environmentCommandLineArgs)
    {
        // Нулевой элемент массива - путь к исполняемому файлу, он пропускается
        if (environmentCommandLineArgs == null)
        {
            throw new ArgumentNullException("environmentCommandLineArgs");
        }

        var arguments = string.Empty;
        // An array holding only the program name yields an empty string.
        if (environmentCommandLineArgs.Any())
        {
            bool isFirst = true;
            for (int i = 1; i < environmentCommandLineArgs.Length; i++)
            {
                if (isFirst == false)
                {
                    arguments += " ";
                }

                arguments += QuoteArgument(environmentCommandLineArgs[i]);
                isFirst = false;
            }
        }

        // The joined argument line is logged on every call.
        LogHost.ApplicationLogger.LogInfo(arguments);
        return arguments;
    }

    /// <summary>
    /// Quotes an argument so Windows command-line parsing reads it back unchanged. Backslashes are
    /// literal except before a quote: before a quote they are doubled plus one, and before the
    /// closing quote they are doubled. For example, a"b becomes "a\"b" and my dir\ becomes "my
    /// dir\\".
    /// </summary>
    internal static string QuoteArgument(string arg)
    {
        // An empty string is quoted as "" so that it still counts as an argument.
        if (arg.Length > 0 && arg.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
        {
            return arg;
        }

        var sb = new StringBuilder("\"");
        var backslashes = 0;
        foreach (var c in arg)
        {
            if (c == '\\')
            {
                backslashes++;
                continue;
            }

            sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
            backslashes = 0;
            sb.Append(c);
        }

        sb.Append('\\', backslashes * 2);
        sb.Append('"');
        return sb.ToString();
    }
}
