/*
 * Holds the names of start commands as public static strings, each set to the same text as its
 * field name.
 */
using System.IO.IsolatedStorage;
using System.Resources;
using System.Windows;


using Gardalor;
using Localization;

public class CommandNames
{
    /// <summary>
    /// These are mutable static fields, not constants, so code can reassign them at run time.
    /// </summary>
    public static string StartClient = "StartClient";
    public static string StartServer = "StartServer";
    public static string StartConfigurator = "StartConfigurator";
    public static string StartMcmPlayer = "StartMcmPlayer";
    public static string StartLogPack = "StartLogPack";
    public static string StartArchiveLocalPlayer = "StartArchiveLocalPlayer";
    public static string StartMonitoringServer = "StartMonitoringServer";
    public static string StartMonitoringClient = "StartMonitoringClient";
}
