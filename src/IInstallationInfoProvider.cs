/*
 * Service that returns the installation type as an InstallationTypes value.
 */
using Gardalor;
using Gardalor.Server;

public interface IInstallationInfoProvider : IService
{
    InstallationTypes GetInstallationType();
}
