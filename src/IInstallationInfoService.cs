/// <summary>
/// Service reporting the InstallationTypes value for this installation.
/// </summary>
public interface IInstallationInfoService : Gardalor.IService
{
    Gardalor.Server.InstallationTypes GetInstallationType();
}
