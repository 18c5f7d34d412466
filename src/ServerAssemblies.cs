using System.IO;

/// <summary>
/// Fixed locations of the server's own assemblies, all resolved against the executable directory
/// when the class is first used.
/// </summary>
public static class ServerAssemblies {
	public static PluginAssembly ServerCore { get { return _core; } }
	public static PluginAssembly ServerLib { get { return _server; } }
	public static PluginAssembly Decoders { get { return _virgins; } }
	public static PluginAssembly DecodersWindows { get { return _windecs; } }
	public static PluginAssembly DecodersLinux { get { return _lindecs; } }
	public static PluginAssembly CommonWindows { get { return _wincom; } }
	public static PluginAssembly CommonLinux { get { return _lincom; } }
	public static PluginAssembly CodecsWrapper { get { return _codecs; } }
	public static PluginAssembly Gateway { get { return _gateway; } }
	public static PluginAssembly ConfigStorage { get { return _conf; } }
	public static PluginAssembly AutoUpdateServer { get { return _autoUpdateServer; } }
	public static PluginAssembly VirtualIpCamera { get { return _videoSource; } }

	/// <summary>
	/// Building these only records the path; the file is not loaded or checked until LoadedAssembly
	/// is read.
	/// </summary>
	private static readonly PluginAssembly _core = new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "ServerCore.dll"));
	private static readonly PluginAssembly _server = new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "ServerLib.dll"));
	private static readonly PluginAssembly _virgins = new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "Decoders.dll"));
	private static readonly PluginAssembly _windecs = new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "Decoders.Windows.dll"));
	private static readonly PluginAssembly _lindecs = new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "Decoders.Linux.dll"));
	private static readonly PluginAssembly _wincom = new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "Common.Windows.dll"));
	private static readonly PluginAssembly _lincom = new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "Common.Linux.dll"));
	private static readonly PluginAssembly _codecs = new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "CodecsWrapper.dll"));
	private static readonly PluginAssembly _gateway = new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "BrirarelGateway.exe"));
	private static readonly PluginAssembly _conf = new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "ConfigStorage.dll"));
	private static readonly PluginAssembly _autoUpdateServer = new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "AutoUpdateServer.exe"));
	private static readonly PluginAssembly _videoSource = new PluginAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "Brirarel Virtual Ip Camera.exe"));

	#region FilesPath
	/// <summary>
	/// Paths of the list files that name the analysis and integration plugins.
	/// </summary>
	public static class FilesPath {
		internal static string AnalysePluginsPath {
			get { return _analyticsPlaguinList; }
		}

		internal static string IntegrationPluginsPath {
			get { return _connectorPlaguinList; }
		}

		private static readonly string _analyticsPlaguinList = Path.Combine(AppEnvironment.ExecutableDirectory, "AnalysePlugins.ioc");
		private static readonly string _connectorPlaguinList = Path.Combine(AppEnvironment.ExecutableDirectory, "IntegrationPlugins.ioc");
	} 
	#endregion

	/// <summary>
	/// Bare file names with no directory, unlike the absolute paths above.
	/// </summary>
	public static class PluginsParams {
		public static string BasicPlugin {
			get { return _settingsFileName; }
		}

		public static string PrimCamPlugin {
			get { return _cameraBuilderFileName; }
		}

		private static readonly string _settingsFileName = "Basic.dll";
		private static readonly string _cameraBuilderFileName = "PrimCam.dll";
	}
}
