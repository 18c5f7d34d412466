/// <summary>
/// Gives the application's cloud settings (AppConfig, read from the cloud config file), as the
/// video analytics server client reads them.
/// </summary>
public interface IAppConfigProvider
{
    Gardalor.AppConfig Config { get; }
}
