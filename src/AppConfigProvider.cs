/*
 * Supplies the application-wide AppConfig, read once from the JSON file at
 * MacroscopPaths.CloudConfigFilePath and then cached for the life of the process in a static Lazy.
 * The first read of Config triggers the load. A missing file, or any read or parse failure, yields
 * a default AppConfig instead of an exception.
 */
using System;
using System.IO;
using System.Threading;
using Gardalor;
using Newtonsoft.Json;

public class AppConfigProvider : IService, IAppConfigProvider
{
    public AppConfig Config
    {
        get { return _appConfig.Value; }
    }

    /// <summary>
    /// Does not throw: a missing file and a caught exception (after logging) both produce a fresh
    /// default AppConfig.
    /// </summary>
    private static AppConfig LoadAppConfig()
    {
        try
        {
            if (!File.Exists(MacroscopPaths.CloudConfigFilePath))
            {
                return new AppConfig();
            }

            return ReadAppConfig();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error on read CloudAppConfig");
            return new AppConfig();
        }
    }

    private static AppConfig ReadAppConfig()
    {
        return JsonConvert.DeserializeObject<AppConfig>(File.ReadAllText(MacroscopPaths.CloudConfigFilePath));
    }

    public static readonly Guid ProviderGuid = Guid.Parse("45911666-EC8C-4556-963E-0498A2CC3065");

    /// <summary>
    /// PublicationOnly lets several threads run LoadAppConfig at once and keeps the first finished
    /// result; since the loader catches everything, a value is always produced, and later edits to
    /// the file are not picked up.
    /// </summary>
    private static readonly Lazy<AppConfig> _appConfig = new Lazy<AppConfig>(LoadAppConfig, LazyThreadSafetyMode.PublicationOnly);
}
