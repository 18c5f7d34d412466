/*
 * Service contract reporting the server installation type.
 */
namespace Gardalor
{
    public interface IInstallationInfoProvider : Gardalor.IService
    {
        Gardalor.Server.InstallationTypes GetInstallationType();
    }
}
