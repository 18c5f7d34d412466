/*
 * Service reporting the installation type as an InstallationTypes value.
 */
using Gardalor;
using Gardalor.Server;

public interface IInstallationInfoService : IService
{
    InstallationTypes GetInstallationType();
}
