/*
 * Collects small helpers for a client application. A client sends drive-hardware and
 * network-adapter requests for one host and credential pair through ServerConnection2. Alongside
 * it are an enum-name translator, a module registration hook, and a holder for plugin analysis
 * services. A file store keeps server problems until they are read once, and a static injector
 * copies service references onto actions by type. A password helper undoes encoding or encryption
 * depending on the user type. Shared state lives only in DependencyInjector's static properties,
 * which must be assigned before InjectDependencies is called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.Util;
using Localization;
using Task = System.Threading.Tasks.Task;


/// <summary>
/// Every request built here carries the Host and Credentials fixed at construction, so one instance
/// talks to exactly one host as one user.
/// </summary>
public class NetworkHardwareClient : INetworkAdapterProvider
{
    public readonly string Host;
    public readonly AuthInfo Credentials;

    public NetworkHardwareClient(string host, AuthInfo credentials)
    {
        Host = host;
        Credentials = credentials;
    }

    public List<DriveHardware> GetDriveHardwares(Gardalor.ClientServer.DriveHardwareRequest.SetDriveHardwaresAction action, string data)
    {
        try
        {
            using (var connection = new ServerConnection2(new Gardalor.ClientServer.DriveHardwareRequest(Host, Credentials, action, data)))
            {
                object result, received;
                // The server may send keep-alive events while it gathers data; these are skipped,
                // and the first other object received is taken as the answer.
                do
                {
                    received = connection.Receive();
                    result = received;
                } while (received is Gardalor.ClientServer.KeepAliveEvent);

                // If the answer is not a List<DriveHardware>, this cast throws, and the catch
                // below logs it like any connection error.
                return (List<DriveHardware>)result;
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "error get info about DriveHardware list");
            // A bare throw rethrows the original exception after logging, so callers still see the
            // failure with its stack trace intact.
            throw;
        }
    }

    public List<NetworkAdapterInfo> GetNetworkAdapters()
    {
        try
        {
            return (List<NetworkAdapterInfo>)ServerConnection2.Execute
                (
                    new Gardalor.ClientServer.GetNetworkAdaptersRequest(Host, Credentials)
                );
        }
        catch (Exception ex) 
        {
            LogHost.LogException(ex, Localization.Strings.ConfigStorage.Errors.ErrorWhileReceivingNetoworkAdapters);
            throw;
        }
    }

    /// <summary>
    /// Unlike the getters, this reports the outcome of TryExecute as a return value instead of
    /// logging and rethrowing, so callers decide how to treat a failed update.
    /// </summary>
    public Exception GetAdapterError(NetworkAdapterInfo adapter)
    {
        return ServerConnection2.TryExecute(new Gardalor.ClientServer.SetNetworkAdapterRequest(Host, Credentials, adapter));
    }
}


internal static class EnumLocalizationExtensions
{
    /// <summary>
    /// The enum value is first mapped to a localization key, and the current LocalizationManager
    /// then translates that key.
    /// </summary>
    public static String GetLocalizedName(this Enum value)
    {
        String key = EnumHelper.GetLocalizationKey(value);
        return LocalizationManager.Instance.Translate(key);
    }
}


public class ActionDispatchHandler : IModule
{
    /// <summary>
    /// Exposes the default module registry as the IModule service in the local registry.
    /// </summary>
    public override void HandleAction(ILocalServiceRegistry registry, EnvironmentContext context)
    {
        registry.AddService<IModule>(ModuleRegistry.Default);
    }

    public override void HandleEvent(ServiceRegistrar registrar, EnvironmentContext context)
    {
        // Binds IProxyProvider to the ProxyProvider implementation.
        registrar.RegisterService<IProxyProvider, ProxyProvider>();
    }
}


public class PluginAnalystToolSet : Gardalor.Analysis.IPluginAnalystToolSet
{
    private readonly Gardalor.IPluginsConfigReader pluginsConfigReader;
    private readonly Gardalor.Archiving.IArchiveEventsReader archiveEventsReader;
    private readonly Gardalor.Services.IImageResizer imageResizer;
    private readonly Gardalor.Services.IImageCreator imageCreator;

    public Gardalor.IPluginsConfigReader PluginsConfigReader
    {
        get
        {
            return pluginsConfigReader;
        }
    }

    public Gardalor.Archiving.IArchiveEventsReader ArchiveEventsReader
    {
        get
        {
            return archiveEventsReader;
        }
    }

    public Gardalor.Services.IImageResizer ImageResizer
    {
        get
        {
            return imageResizer;
        }
    }

    public Gardalor.Services.IImageCreator ImageCreator
    {
        get
        {
            return imageCreator;
        }
    }

    public PluginAnalystToolSet
        (
                Gardalor.Config.ICommonConfigReader commonConfigReader, 
                Gardalor.Archiving.IArchiveEventsReader archiveEventsReader,
                Gardalor.Services.IImageResizer imageResizer,
                Gardalor.Services.IImageCreator imageCreator)
    {
        // Only the plugins config reader is built here, wrapping the common config reader; the
        // other three services are stored exactly as passed.
        pluginsConfigReader = new Gardalor.Config.PluginsConfigReader(commonConfigReader);
        this.archiveEventsReader = archiveEventsReader;
        this.imageResizer = imageResizer;
        this.imageCreator = imageCreator; 
    }
}

public static class ServerProblemsStorage
{
    public static void SaveServerProblems(ServerProblems problems)
    {
        // Without a server core nothing is written; LoadServerProblems likewise reports NoProblem
        // in that case.
        if (!ServerGateway.IsServerCoreSet) return;
        string filePath = AppFileNames.ServerProblemFilePath;
        try
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // Serializing into memory first means a serialization failure throws before the
                // file is touched, leaving any earlier file unchanged.
                BinarySerializer.Serialize(stream, problems);
                FileStorage.WriteAllBytes(filePath, stream.ToArray());
            }
        }
        catch (Exception ex)
        {
            // Save failures are logged and swallowed, so callers never see an exception from this
            // method.
            LogHost.LogException(ex, "");
        }
    }

    /// <summary>
    /// The stored problems are read at most once: the finally block deletes the file after success,
    /// after a read error, and even when no file exists. A second call therefore returns NoProblem.
    /// The early return for a missing server core comes before the try, so no delete happens then.
    /// </summary>
    public static ServerProblems LoadServerProblems()
    {
        if (!ServerGateway.IsServerCoreSet) return ServerProblems.NoProblem;
        string filePath = AppFileNames.ServerProblemFilePath;
        try
        {
            if (FileStorage.Exists(filePath) == true)
            {
                using (MemoryStream stream = new MemoryStream(FileStorage.ReadAllBytes(filePath)))
                {
                    return BinarySerializer.Deserialize<ServerProblems>(stream);
                }
            }
            else
            {
                return ServerProblems.NoProblem;
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "");
            return ServerProblems.NoProblem;
        }
        finally
        {
            try
            {
                FileStorage.Delete(filePath);
            }
            catch (Exception ex)
            {
                // A failed delete is only logged, so it cannot replace the value already being
                // returned.
                LogHost.LogException(ex, "");
            }
        }
    }
}

public static class DependencyInjector
{
    /// <summary>
    /// Setters are public but getters private, so only this class reads these services; any
    /// property left unset is copied onto actions as null.
    /// </summary>
    public static IMobilePushService MobilePush { private get; set; }
    public static IFrameFactoryService FrameSaver { private get; set; }
    public static Gardalor.Archiving.IArchiveEventsReader ArchiveEventsReader { private get; set; }
    public static IMessengerBotService BotService { private get; set; }
    public static IBotUserService BotUsersStorage { private get; set; }
    public static IArchiveFrameLookup DecodingFrameProvider { private get; set; }
    public static Gardalor.Config.ICommonConfigReader CommonConfigReader { private get; set; }
    public static Gardalor.RealTimeFrameProviding.IRtChannelsProvider RtChannelsProvider { private get; set; }
    
    public static void InjectDependencies(Gardalor.Action_.InternalAction action)
    {
        if (action == null) return;
        
        // The checks are independent ifs rather than else-ifs, so an action matching several of
        // these types receives every matching set of services.
        if (action is Gardalor.Action_.MobilePushServiceAction mobilePush)
        {
            mobilePush.MobilePush = MobilePush;
            mobilePush.CommonConfigReader = CommonConfigReader;
        }
        if (action is Gardalor.Action_.SaveFrameAction saveFrame)
        {
            saveFrame.DecodingFrameProvider = DecodingFrameProvider;
        }
        if (action is Gardalor.Action_.SendEmailAction sendEmail)
        {
            sendEmail.DecodingFrameProvider = DecodingFrameProvider;
        }
        if (action is Gardalor.Action_.SendToMessengerAction sendToMessenger)
        {
            sendToMessenger.BotService = BotService;
            sendToMessenger.BotUsersStorage = BotUsersStorage;
            sendToMessenger.DecodingFrameProvider = DecodingFrameProvider;
            sendToMessenger.CommonConfigReader = CommonConfigReader;
        }
    }
}

public static class AuthInfoExtensions
{
    public static string GetPlainPassword(this AuthInfo authInfo)
    {
        // The stored password is returned unchanged for user types other than the two Active
        // Directory variants handled below.
        var password = authInfo.Password;
        if (authInfo.UserType == UserType.ActiveDirectoryWithEncodedPassword)
            password = Base64Helper.DecodeText(password);
        else if (authInfo.UserType == UserType.ActiveDirectoryWithEncryptedPassword)
            password = ActiveDirectoryUser.GetDecryptedPassword(password);
        return password;
    }
}
