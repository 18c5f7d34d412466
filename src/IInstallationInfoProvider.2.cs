/*
 * Service that returns an InstallationTypes value through GetInstallationType.
 */
using Gardalor;
using Gardalor.Server;

public interface IInstallationInfoProvider: IService  {
	InstallationTypes GetInstallationType();
}
