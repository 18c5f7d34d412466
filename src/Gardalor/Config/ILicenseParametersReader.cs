/*
 * Exposes the current LicParams and LicenseInformation as get-only properties.
 */
using Gardalor.Log;

namespace Gardalor.Config
{
    public interface ILicenseParametersReader : IService
    {
        LicParams LicenseParameters { get; }
        LicenseInformation LicenseInformation { get; }
    }
}
