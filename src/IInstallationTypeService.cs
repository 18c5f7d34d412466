/// <summary>
/// Service that returns the server's installation type.
/// </summary>
public interface IInstallationTypeService : Gardalor.IService {
    Gardalor.Server.InstallationTypes GetInstallationType();
}
