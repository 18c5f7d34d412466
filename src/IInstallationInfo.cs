/*
 * Service returning the installation type as an InstallationTypes value.
 */
using Gardalor;
using Gardalor.Server;

public interface IInstallationInfo : IService
{
    InstallationTypes GetInstallationType();
}
