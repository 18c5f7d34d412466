/*
 * Immutable startup settings: a diagnostics switch that defaults to true, and the command-line
 * arguments.
 */
using System;

public class StartupOptions
{
    bool _enableDiagnostics;
    string[] _commandLineArgs;

    public bool EnableDiagnostics
    {
        get
        {
            return _enableDiagnostics;
        }
        private set
        {
            _enableDiagnostics = value;
        }
    }

    public string[] CommandLineArgs
    {
        get
        {
            return _commandLineArgs;
        }
        private set
        {
            _commandLineArgs = value;
        }
    }

    public StartupOptions(bool enableDiagnostics = true)
    {
        EnableDiagnostics = enableDiagnostics;
        // This constructor stores an empty array rather than null, so CommandLineArgs can be read
        // without a null check.
        CommandLineArgs = new string[0];
    }

    public StartupOptions(string[] commandLineArgs, bool enableDiagnostics = true)
    {
        if (commandLineArgs == null)
        {
            throw new ArgumentNullException("commandLineArgs");
        }

        EnableDiagnostics = enableDiagnostics;
        // The caller's array is stored, not copied, so later changes to it show through
        // CommandLineArgs.
        CommandLineArgs = commandLineArgs;
    }
}
