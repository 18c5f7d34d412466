/*
 * Service whose one method returns an InstallationTypes value.
 */
using Gardalor;
using Gardalor.Server;

public interface IInstallationTypeService : IService
{
    InstallationTypes GetInstallationType();
}
