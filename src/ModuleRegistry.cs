/*
 * Holds fixed references to the program's companion assemblies and executables, plus fixed plugin
 * file paths and names. Each AssemblyReference is built once during static initialization by
 * combining a file name with AppEnvironment.ExecutableDirectory, and is then returned by a
 * read-only property. Building the entries loads nothing; a file is loaded only on the first read
 * of its Assembly property. If ExecutableDirectory is not rooted, the AssemblyReference
 * constructor throws, so the first use of this class fails with a TypeInitializationException.
 */
using System.IO;

/// <summary>
/// Список ссылок на часто используемые сборки.
/// </summary>
public static class ModuleRegistry
{
    /// <summary>
    /// Every property returns the same shared instance, so the lazily loaded assembly is cached
    /// once for the whole process.
    /// </summary>
    public static AssemblyReference ServerCoreAssembly
    {
        get { return _serverCore; }
    }

    public static AssemblyReference ServerLibAssembly
    {
        get { return _serverLib; }
    }

    public static AssemblyReference DecodersAssembly
    {
        get { return _decoders; }
    }

    public static AssemblyReference DecodersWindowsAssembly
    {
        get { return _decodersWindows; }
    }

    public static AssemblyReference DecodersLinuxAssembly
    {
        get { return _decodersLinux; }
    }

    public static AssemblyReference CommonWindowsAssembly
    {
        get { return _commonWindows; }
    }

    public static AssemblyReference CommonLinuxAssembly
    {
        get { return _commonLinux; }
    }

    public static AssemblyReference CodecsWrapperAssembly
    {
        get { return _codecsWrapper; }
    }

    /// <summary>
    /// Executable entries point at .exe files and are loaded with the same LoadFrom call as the
    /// .dll entries.
    /// </summary>
    public static AssemblyReference GatewayExecutable
    {
        get { return _gateway; }
    }

    public static AssemblyReference ConfigStorageAssembly
    {
        get { return _configStorage; }
    }

    public static AssemblyReference McMonitoringServerExecutable
    {
        get { return _mcMonitoringServer; }
    }

    public static AssemblyReference AutoUpdateServerExecutable
    {
        get { return _autoUpdateServer; }
    }

    public static AssemblyReference VirtualIpCameraExecutable
    {
        get { return _virtualIpCamera; }
    }

    public static AssemblyReference MessengerBotIntegrationAssembly
    {
        get { return _messengerBotIntegration; }
    }

    /// <summary>
    /// Fields are initialized in textual order when the class is first touched. For example, with
    /// ExecutableDirectory "/opt/app" this gives FullPath "/opt/app/ServerCore.dll" and Name
    /// "ServerCore". The file's existence is not checked at this point.
    /// </summary>
    private static readonly AssemblyReference _serverCore = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "ServerCore.dll"));

    private static readonly AssemblyReference _serverLib = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "ServerLib.dll"));

    private static readonly AssemblyReference _decoders = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "Decoders.dll"));

    private static readonly AssemblyReference _decodersWindows = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "Decoders.Windows.dll"));

    private static readonly AssemblyReference _decodersLinux = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "Decoders.Linux.dll"));

    private static readonly AssemblyReference _commonWindows = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "Common.Windows.dll"));

    private static readonly AssemblyReference _commonLinux = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "Common.Linux.dll"));

    private static readonly AssemblyReference _codecsWrapper = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "CodecsWrapper.dll"));

    private static readonly AssemblyReference _gateway = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "MelneDorGateway.exe"));

    private static readonly AssemblyReference _configStorage = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "ConfigStorage.dll"));

    private static readonly AssemblyReference _mcMonitoringServer = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "McMonitoringServer.exe"));

    private static readonly AssemblyReference _autoUpdateServer = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "AutoUpdateServer.exe"));

    /// <summary>
    /// This file name contains spaces. Name keeps them and drops only the ".exe" extension.
    /// </summary>
    private static readonly AssemblyReference _virtualIpCamera = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "MelneDor Virtual Ip Camera.exe"));

    private static readonly AssemblyReference _messengerBotIntegration = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "MessengerBotIntegration.dll"));

    /// <summary>
    /// These properties are internal, so code outside this assembly cannot read them even though
    /// the nested class is public.
    /// </summary>
    public static class PluginConfigPaths
    {
        internal static string AnalysePluginsPath
        {
            get { return _analysePluginsPath; }
        }

        internal static string IntegrationPluginsPath
        {
            get { return _integrationPluginsPath; }
        }

        /// <summary>
        /// Initialized separately from the outer class's fields, on first use of this nested class.
        /// The result is an absolute path string, and nothing checks that the file exists.
        /// </summary>
        private static readonly string _analysePluginsPath = Path.Combine(AppEnvironment.ExecutableDirectory, "AnalysePlugins.ioc");

        private static readonly string _integrationPluginsPath = Path.Combine(AppEnvironment.ExecutableDirectory, "IntegrationPlugins.ioc");
    }

    /// <summary>
    /// Unlike the other entries, these are bare file names with no directory. A caller must combine
    /// them with a directory before use.
    /// </summary>
    public static class PluginFileNames
    {
        public static string BasicModuleFile
        {
            get { return _basicModuleFile; }
        }

        public static string PrimCamModuleFile
        {
            get { return _primCamModuleFile; }
        }

        private static readonly string _basicModuleFile = "Basic.dll";

        private static readonly string _primCamModuleFile = "PrimCam.dll";
    }
}
