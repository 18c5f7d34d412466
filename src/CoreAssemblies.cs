/*
 * Maps the program's component files to IGardalorAssembly handles and loads those files only when
 * asked. ComponentPaths keeps static readonly handles, built once at type initialization from
 * fixed file names in AppEnvironment.ExecutableDirectory or from the executing assembly's own
 * location. Its platform-dependent properties instead build a new handle on each read, with a file
 * name chosen by EnvironmentHelper.IsGuardEnabled(). IGardalorAssembly checks the path when
 * constructed, then calls Assembly.LoadFrom on first use, caches the result per instance and wraps
 * load failures in GardalorException. TypeExtensions2 adds two reflection tests on types.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Gardalor;
using Gardalor.Util;

public static class ComponentPaths
{
    public static IGardalorAssembly ServerCoreAssembly { get { return ServerCoreAssembly_; } }
    public static IGardalorAssembly ServerCoreNhAssembly { get { return ServerCoreNhAssembly_; } }
    public static IGardalorAssembly ServerCoreHnAssembly { get { return ServerCoreHnAssembly_; } }
    public static IGardalorAssembly ServerCoreHoAssembly { get { return ServerCoreHoAssembly_; } }
    public static IGardalorAssembly ServerCoreGuAssembly { get { return ServerCoreGuAssembly_; } }
    public static IGardalorAssembly ServerCoreEsAssembly { get { return ServerCoreEsAssembly_; } }
    public static IGardalorAssembly ServerLibAssembly { get { return ServerLibAssembly_; } }
    public static IGardalorAssembly DecodersAssembly { get { return DecodersAssembly_; } }
    /// <summary>
    /// Returns a new handle at ProgramPath on every read, so its load cache is never shared with
    /// ServerLibAssembly or other handles at the same path.
    /// </summary>
    public static IGardalorAssembly EditionModulesAssembly { get { return new IGardalorAssembly(ProgramPath); } }
    public static IGardalorAssembly DecodersPlatformAssembly
    {
        get
        {
            // Platform-specific file names are chosen on every read, not cached, so the result
            // follows EnvironmentHelper.IsGuardEnabled() at the time of the call. Each read also
            // builds a new IGardalorAssembly with an empty cache, so a caller that loads types
            // should keep the returned instance.
            var fileName = EnvironmentHelper.IsGuardEnabled() ? "Decoders.NetCore.Debian.dll" : "Decoders.Windows.dll";
            return new IGardalorAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, fileName));
        }
    }
    public static IGardalorAssembly CommonPlatformAssembly
    {
        get
        {
            // Uses the same selection as DecodersPlatformAssembly: the NetCore.Debian file when
            // IsGuardEnabled() is true, and the Windows file otherwise.
            var fileName = EnvironmentHelper.IsGuardEnabled() ? "Common.NetCore.Debian.dll" : "Common.Windows.dll";
            return new IGardalorAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, fileName));
        }
    }
    public static IGardalorAssembly CodecsWrapperAssembly { get { return CodecsWrapperAssembly_; } }
    public static IGardalorAssembly BrirarelGatewayExecutable
    {
        get
        {
            // Only the extension differs: the .dll when the guard check is true, and the .exe
            // otherwise.
            var fileName = EnvironmentHelper.IsGuardEnabled() ? "BrirarelGateway.dll" : "BrirarelGateway.exe";
            return new IGardalorAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, fileName));
        }
    }
    public static IGardalorAssembly ConfigStorageAssembly { get { return ConfigStorageAssembly_; } }
    public static IGardalorAssembly McMonitoringServerExecutable { get { return McMonitoringServerExecutable_; } }
    public static IGardalorAssembly AutoUpdateServerExecutable { get { return AutoUpdateServerExecutable_; } }
    public static IGardalorAssembly VirtualIpCameraExecutable { get { return VirtualIpCameraExecutable_; } }
    public static IGardalorAssembly MessengerBotIntegrationAssembly { get { return MessengerBotIntegrationAssembly_; } }
    public static IGardalorAssembly CloudIntegrationAssembly { get { return CloudIntegrationAssembly_; } }
    public static IGardalorAssembly ExternalSystemDataSyncAssembly { get { return ExternalSystemDataSyncAssembly_; } }
    public static IGardalorAssembly WebApiServerPlatformAssembly
    {
        get
        {
            // Like EditionModulesAssembly, this builds a fresh handle each time, so a caller that
            // loads from it should keep the instance.
            return new IGardalorAssembly(ProgramPath);
        }
    }

    /// <summary>
    /// Static initializers run in textual order, so this must stay above the fields that pass
    /// ProgramPath. If it were moved below them, they would receive null, the constructor would
    /// throw ArgumentNullException, and the first use of ComponentPaths would fail with
    /// TypeInitializationException.
    /// </summary>
    private static readonly string ProgramPath = Assembly.GetExecutingAssembly().Location;
    /// <summary>
    /// Building a handle does not touch the file, so a missing file only fails later, when the
    /// handle is loaded. A relative ExecutableDirectory, however, makes the constructor throw
    /// during type initialization.
    /// </summary>
    private static readonly IGardalorAssembly ServerCoreAssembly_ = new IGardalorAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "ServerCore.dll"));
    private static readonly IGardalorAssembly ServerCoreNhAssembly_ = new IGardalorAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "ServerCore.Nh.dll"));
    private static readonly IGardalorAssembly ServerCoreHnAssembly_ = new IGardalorAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "ServerCore.Hn.dll"));
    private static readonly IGardalorAssembly ServerCoreHoAssembly_ = new IGardalorAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "ServerCore.Ho.dll"));
    private static readonly IGardalorAssembly ServerCoreGuAssembly_ = new IGardalorAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "ServerCore.Gu.dll"));
    private static readonly IGardalorAssembly ServerCoreEsAssembly_ = new IGardalorAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "ServerCore.Es.dll"));
    private static readonly IGardalorAssembly ServerLibAssembly_ = new IGardalorAssembly(ProgramPath);
    private static readonly IGardalorAssembly DecodersAssembly_ = new IGardalorAssembly(ProgramPath);
    private static readonly IGardalorAssembly CodecsWrapperAssembly_ = new IGardalorAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "CodecsWrapper.dll"));
    private static readonly IGardalorAssembly ConfigStorageAssembly_ = new IGardalorAssembly(ProgramPath);
    private static readonly IGardalorAssembly McMonitoringServerExecutable_ = new IGardalorAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "McMonitoringServer.exe"));
    private static readonly IGardalorAssembly AutoUpdateServerExecutable_ = new IGardalorAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "AutoUpdateServer.exe"));
    private static readonly IGardalorAssembly VirtualIpCameraExecutable_ = new IGardalorAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "Brirarel Virtual Ip Camera.exe"));
    private static readonly IGardalorAssembly MessengerBotIntegrationAssembly_ = new IGardalorAssembly(ProgramPath);
    private static readonly IGardalorAssembly CloudIntegrationAssembly_ = new IGardalorAssembly(Path.Combine(AppEnvironment.ExecutableDirectory, "CloudIntegration.dll"));
    private static readonly IGardalorAssembly ExternalSystemDataSyncAssembly_ = new IGardalorAssembly(ProgramPath);

    /// <summary>
    /// Returns path strings only, never handles. The file name is chosen anew on each read, with
    /// the NetCore variant when the guard check is true.
    /// </summary>
    public static class PluginConfigPaths
    {
        internal static string AnalysePluginsConfigPath
        {
            get
            {
                var fileName = EnvironmentHelper.IsGuardEnabled() ? "AnalysePlugins.NetCore.ioc" : "AnalysePlugins.ioc";
                return Path.Combine(AppEnvironment.ExecutableDirectory, fileName);
            }
        }
        internal static string IntegrationPluginsConfigPath
        {
            get
            {
                var fileName = EnvironmentHelper.IsGuardEnabled() ? "IntegrationPlugins.NetCore.ioc" : "IntegrationPlugins.ioc";
                return Path.Combine(AppEnvironment.ExecutableDirectory, fileName);
            }
        }
    }

    /// <summary>
    /// Plain file names with no directory, so any caller that opens them must add a path itself.
    /// </summary>
    public static class CameraLibraryNames
    {
        public static string BasicLibraryName { get { return BasicLibraryName_; } }
        public static string PrimCamLibraryName { get { return PrimCamLibraryName_; } }

        private static readonly string BasicLibraryName_ = "Basic.dll";
        private static readonly string PrimCamLibraryName_ = "PrimCam.dll";
    }
}
/// <summary>
/// Pairs a validated absolute path with a lazily loaded Assembly. Name, FullPath and RelativePath
/// are fixed at construction; only cachedAssembly changes afterwards.
/// </summary>
public class IGardalorAssembly
{
    private readonly string assemblyName;
    private readonly string fullPath;
    private readonly string relativePath;
    /// <summary>
    /// Stays null until a load succeeds; a failed load leaves it null, so the next access tries
    /// LoadFrom again.
    /// </summary>
    private Assembly cachedAssembly;

    public string Name { get { return assemblyName; } }

    public string FullPath { get { return fullPath; } }

    public string RelativePath { get { return relativePath; } }

    /// <summary>
    /// Reading this property triggers the load on first access and can throw GardalorException.
    /// </summary>
    internal Assembly LoadedAssembly { get { return EnsureAssembly(); } }

    /// <summary>
    /// The path must be absolute because RelativePath is computed from the executable directory. A
    /// null path throws ArgumentNullException, and a relative path throws GardalorException.
    /// </summary>
    internal IGardalorAssembly(string fullPath)
    {
        if (fullPath == null) throw new ArgumentNullException("fullPath");
        if (!Path.IsPathRooted(fullPath)) throw new GardalorException("In the constructor Gardalor assembly transferred relative path: '" + fullPath + "'.Absolute required.");
        this.fullPath = fullPath;
        // Only the last extension is removed, so a path ending in ServerCore.Nh.dll gives the name
        // ServerCore.Nh.
        assemblyName = Path.GetFileNameWithoutExtension(fullPath);
        // Computed once here, so later changes to ExecutableDirectory do not affect it.
        relativePath = PathUtils.MakeRelativePath(AppEnvironment.ExecutableDirectory, fullPath);
    }

    /// <summary>
    /// Loads the assembly if it is not loaded yet, so this call can throw the same
    /// GardalorException as LoadedAssembly.
    /// </summary>
    public Type[] GetTypesMatching<T>()
    {
        // Reading LoadedAssembly performs the load; which types count as matching is decided by
        // AssemblyTypeExtensions.GetTypesMatching<T>.
        return AssemblyTypeExtensions.GetTypesMatching<T>(LoadedAssembly);
    }

    public override string ToString()
    {
        // Gives the file name without its extension, not the full path.
        return Name;
    }

    private Assembly EnsureAssembly()
    {
        try
        {
            // The check sits inside the try so that any exception from LoadFrom reaches the
            // handlers below and is wrapped. The field is assigned only after LoadFrom returns.
            if (cachedAssembly == null)
                cachedAssembly = Assembly.LoadFrom(FullPath);

            return cachedAssembly;
        }
        catch (FileNotFoundException exception)
        {
            // This handler and the BadImageFormatException one must stay above the general
            // Exception handler; otherwise that handler would catch these cases first and C#
            // rejects the unreachable clauses.
            throw new GardalorException("Failed to find an assembly '" + Name + "'At the specified path:'" + FullPath + "'.Make sure its availability.", exception);
        }
        catch (BadImageFormatException exception)
        {
            // Reached when the file exists but cannot be loaded as an assembly for this process,
            // for example when its platform differs from that of the running application.
            throw new GardalorException("Attempt to download an assembly '" + Name + "'At the specified path:'" + FullPath + "'The type of platform that does not match the executable application platform.", exception);
        }
        catch (Exception exception)
        {
            // The message ends at "Reason: " with nothing after it, so the actual cause is found
            // only in the inner exception.
            throw new GardalorException("An error occurred while trying to download the assembly '" + Name + "'At the specified path:'" + FullPath + "'Reason: ", exception);
        }
    }
}
internal static class TypeExtensions2
{
    /// <summary>
    /// IsAssignableFrom is also true for the type itself and for implemented interfaces, so
    /// typeof(string).IsSubtypeOf&lt;string&gt;() returns true, and so does
    /// typeof(string).IsSubtypeOf&lt;IComparable&gt;().
    /// </summary>
    public static bool IsSubtypeOf<T>(this Type type)
    {
        if (type == null) throw new ArgumentNullException("type");

        return typeof(T).IsAssignableFrom(type);
    }

    public static bool HasCustomAttribute(this Type type, Type attributeType)
    {
        // Passing true also searches base classes for the attribute. Unlike IsSubtypeOf, there is
        // no null check, so a null type fails with NullReferenceException rather than
        // ArgumentNullException.
        var attributeExist = type.GetCustomAttributes(attributeType, true).Any();

        if (!attributeExist) return false;

        return true;
    }
}
