/*
 * Holds a static registry of AssemblyReference objects for fixed file names in the executable
 * directory. It also holds two nested classes: one gives plugin configuration file paths and one
 * gives plugin assembly file names. Each reference is built in a static readonly initializer, so
 * it is created when the type is first initialized, but no assembly is loaded until its Assembly
 * property is read. Windows and Linux variants are both registered, and nothing here chooses
 * between them.
 */
using System.IO;

using Gardalor;
using Gardalor.Util;

/// <summary>
/// If AppEnvironment.ExecutableDirectory is not rooted, the AssemblyReference constructor throws
/// during static initialization. That error then reaches callers as a TypeInitializationException
/// on first use of this class.
/// </summary>
public static class ModuleRegistry
{
  public static AssemblyReference ServerCore {
    get { return _serverCore; }
  }

  public static AssemblyReference ServerLib {
    get { return _serverLib; }
  }


  public static AssemblyReference Decoders {
    get { return _decoders; }
  }


  public static AssemblyReference DecodersWindows {
    get { return _decodersWindows; }
  }


  public static AssemblyReference DecodersLinux {
    get { return _decodersLinux; }
  }


  public static AssemblyReference CommonWindows {
    get { return _commonWindows; }
  }


  public static AssemblyReference CommonLinux {
    get { return _commonLinux; }
  }


  public static AssemblyReference CodecsWrapper {
    get { return _codecsWrapper; }
  }


  public static AssemblyReference MacroscopGateway {
    get { return _macroscopGateway; }
  }


  public static AssemblyReference ConfigStorage {
    get { return _configStorage; }
  }


  public static AssemblyReference McMonitoringServer {
    get { return _mcMonitoringServer; }
  }


  public static AssemblyReference AutoUpdateServer {
    get { return _autoUpdateServer; }
  }


  public static AssemblyReference VirtualIpCamera {
    get { return _virtualIpCamera; }
  }


  /// <summary>
  /// Each field joins the executable directory with a fixed file name. For ServerCore.dll, Name is
  /// "ServerCore".
  /// </summary>
  private static readonly AssemblyReference _serverCore = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "ServerCore.dll"));


  private static readonly AssemblyReference _serverLib = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "ServerLib.dll"));


  private static readonly AssemblyReference _decoders = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "Decoders.dll"));


  private static readonly AssemblyReference _decodersWindows = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "Decoders.Windows.dll"));


  private static readonly AssemblyReference _decodersLinux = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "Decoders.Linux.dll"));


  private static readonly AssemblyReference _commonWindows = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "Common.Windows.dll"));


  private static readonly AssemblyReference _commonLinux = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "Common.Linux.dll"));


  private static readonly AssemblyReference _codecsWrapper = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "CodecsWrapper.dll"));


  /// <summary>
  /// Executable files are registered the same way as libraries, and their Name drops the .exe
  /// extension.
  /// </summary>
  private static readonly AssemblyReference _macroscopGateway = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "MacroscopGateway.exe"));


  private static readonly AssemblyReference _configStorage = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "ConfigStorage.dll"));


  private static readonly AssemblyReference _mcMonitoringServer = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "McMonitoringServer.exe"));


  private static readonly AssemblyReference _autoUpdateServer = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "AutoUpdateServer.exe"));


  /// <summary>
  /// The file name contains spaces, so its Name keeps those spaces, without the extension.
  /// </summary>
  private static readonly AssemblyReference _virtualIpCamera = new AssemblyReference(Path.Combine(AppEnvironment.ExecutableDirectory, "Macroscop Virtual Ip Camera.exe"));


  /// <summary>
  /// Only path strings are built here, and no file is opened or checked. The getters are internal
  /// even though the class is public.
  /// </summary>
  public static class PluginConfigPaths
  {
    internal static string AnalysePluginsPath {
      get { return _analysePluginsPath; }
    }


    internal static string IntegrationPluginsPath {
      get { return _integrationPluginsPath; }
    }


    /// <summary>
    /// As a nested class, this has its own static initialization, separate from the outer
    /// registry's fields.
    /// </summary>
    private static readonly string _analysePluginsPath = Path.Combine(AppEnvironment.ExecutableDirectory, "AnalysePlugins.ioc");


    private static readonly string _integrationPluginsPath = Path.Combine(AppEnvironment.ExecutableDirectory, "IntegrationPlugins.ioc");
  }


  /// <summary>
  /// Unlike the paths above, these values are bare file names with an extension and no directory.
  /// </summary>
  public static class PluginAssemblyNames
  {
    public static string BasicAssemblyName {
      get { return _basicAssemblyName; }
    }


    public static string PrimCamAssemblyName {
      get { return _primCamAssemblyName; }
    }


    private static readonly string _basicAssemblyName = "Basic.dll";


    private static readonly string _primCamAssemblyName = "PrimCam.dll";
  }
}
