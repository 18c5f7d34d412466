/*
 * Maps each module and plugin file the server uses to a location in the executable's directory.
 * Most modules are built once, when the class is first used, into static readonly PluginAssembly
 * instances. Every caller therefore gets the same object and shares its loaded-assembly cache.
 * Modules whose file differs between Linux and other platforms, and the two IoC config paths, are
 * instead rebuilt on every property read after asking PlatformDetector. CameraPluginNames holds
 * bare file names with no directory.
 */
using System.IO;

public static class ModulePaths
{
    public static class PluginConfigPaths
    {
        internal static string AnalysePluginsIoc
        {
            get {
                // The name is picked at each read, so a Linux host yields the executable directory
                // plus AnalysePlugins.NetCore.ioc and any other host the directory plus
                // AnalysePlugins.ioc. The result is a plain string path, not a PluginAssembly, so
                // nothing here checks that the file exists.
                var fileName = PlatformDetector.IsLinux()
                    ? "AnalysePlugins.NetCore.ioc"
                    : "AnalysePlugins.ioc";

                return Path.Combine(AppEnvironment.ExecutableDirectory, fileName);
            }            
        }

        internal static string IntegrationPluginsIoc
        {
             get {
                // Same platform switch as AnalysePluginsIoc, choosing between
                // IntegrationPlugins.NetCore.ioc and IntegrationPlugins.ioc in the executable
                // directory.
                var fileName = PlatformDetector.IsLinux()
                    ? "IntegrationPlugins.NetCore.ioc"
                    : "IntegrationPlugins.ioc";

                return Path.Combine(AppEnvironment.ExecutableDirectory, fileName);
            }
        }
    }

    /// <summary>
    /// Returns the field built at type initialization, so repeated reads give one instance, and an
    /// assembly loaded through it stays cached for every later caller.
    /// </summary>
    public static PluginAssembly ServerCore { 
        get { return _serverCore; }
    }

    public static PluginAssembly ServerCoreNh {
        get { return _serverCoreNh; }
    }

    public static PluginAssembly ServerCoreHn { 
        get { return _serverCoreHn; }
    }

    public static PluginAssembly ServerCoreHo { 
        get { return _serverCoreHo; }
    }

    public static PluginAssembly ServerCoreGu { 
        get { return _serverCoreGu; }
    }

    public static PluginAssembly ServerCoreEs {
        get { return _serverCoreEs; }
    }

    public static PluginAssembly ServerLib { 
        get { return _serverLib; }
    }

    public static PluginAssembly Decoders { 
        get { return _decoders; }
    }

    public static PluginAssembly DecodersModule {
        get {
            // Unlike the field-backed properties, each read constructs a new PluginAssembly, so
            // its lazily loaded assembly is not cached between reads; keep a reference if it is
            // used more than once.
            var libName = PlatformDetector.IsLinux()
                ? "Decoders.NetCore.Debian.dll"
                : "Decoders.Windows.dll";

            return new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, libName));
        }
    }

    public static PluginAssembly CommonModule {
        get {
            var libName = PlatformDetector.IsLinux()
                ? "Common.NetCore.Debian.dll"
                : "Common.Windows.dll";
            
            return new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, libName));
        }
    }

    public static PluginAssembly CodecsWrapper {
        get { return _codecsWrapper; }
    }

    public static PluginAssembly MacroscopGateway {
        get {
            // On Linux this module is a .dll, while other platforms use an .exe; both sit in the
            // executable directory.
            var libName = PlatformDetector.IsLinux()
                ? "MacroscopGateway.dll"
                : "MacroscopGateway.exe";
            
            return new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, libName));
        }
    }

    public static PluginAssembly ConfigStorage { 
        get { return _configStorage; }
    }

    public static PluginAssembly McMonitoringServer { 
        get { return _mcMonitoringServer; }
    }

    public static PluginAssembly AutoUpdateServer { 
        get { return _autoUpdateServer; }
    }

    public static PluginAssembly MacroscopVirtualIpCamera { 
        get { return _macroscopVirtualIpCamera; }
    }

    public static PluginAssembly MessengerBotIntegration { 
        get { return _messengerBotIntegration; }
    }

    public static PluginAssembly CloudIntegration { 
        get { return _cloudIntegration; }
    }

    public static PluginAssembly ExternalSystemDataSync {
        get { return _externalSystemDataSync; }
    }

    public static PluginAssembly WebApiServerModule {
        get {
            // Rebuilt on every read like DecodersModule, choosing the Debian .NET Core or the
            // Windows library.
            var libName = PlatformDetector.IsLinux()
                ? "WebApiServer.NetCore.Debian.dll"
                : "WebApiServer.Windows.dll";
            
            return new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, libName));
        }
    }

    /// <summary>
    /// Static readonly fields are initialized in textual order when ModulePaths is first used. If
    /// AppEnvironment.ExecutableDirectory is not rooted, the combined path is relative and the
    /// PluginAssembly constructor throws. The whole class then fails to initialize, and every
    /// property fails with it.
    /// </summary>
    private static readonly PluginAssembly _serverCore =
        new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "ServerCore.dll"));

    private static readonly PluginAssembly _serverCoreNh =
        new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "ServerCore.Nh.dll"));

    private static readonly PluginAssembly _serverCoreHn =
        new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "ServerCore.Hn.dll"));

    private static readonly PluginAssembly _serverCoreHo =
        new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "ServerCore.Ho.dll"));

    private static readonly PluginAssembly _serverCoreGu =
        new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "ServerCore.Gu.dll"));

    private static readonly PluginAssembly _serverCoreEs =
        new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "ServerCore.Es.dll"));

    private static readonly PluginAssembly _serverLib =
        new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "ServerLib.dll"));

    private static readonly PluginAssembly _decoders =
        new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "Decoders.dll"));

    private static readonly PluginAssembly _codecsWrapper =
        new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "CodecsWrapper.dll"));

    private static readonly PluginAssembly _configStorage =
        new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "ConfigStorage.dll"));

    private static readonly PluginAssembly _mcMonitoringServer =
        new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "McMonitoringServer.exe"));

    private static readonly PluginAssembly _autoUpdateServer =
        new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "AutoUpdateServer.exe"));

    private static readonly PluginAssembly _macroscopVirtualIpCamera =
        new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "Macroscop Virtual Ip Camera.exe"));

    private static readonly PluginAssembly _messengerBotIntegration =
        new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "MessengerBotIntegration.dll"));

    private static readonly PluginAssembly _cloudIntegration =
        new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "CloudIntegration.dll"));

    private static readonly PluginAssembly _externalSystemDataSync =
        new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "ExternalSystemDataSync.dll"));
    
    /// <summary>
    /// Unlike the rest of ModulePaths, these are bare file names with no directory, so callers have
    /// to combine them with a folder to get a usable path.
    /// </summary>
    public static class CameraPluginNames
    {
        public static string BasicPlugin { 
            get { return _basicPlugin; }
        }

        public static string PrimCamPlugin { 
            get { return _primCamPlugin; } 
        }

        private static readonly string _basicPlugin = "Basic.dll";
        private static readonly string _primCamPlugin = "PrimCam.dll";
    }
}
