/*
 * Opens a session from AuthInfo; GetUserSettings returns an IArchiveMetadataStore and
 * GetArchiveSettings returns an IGroupMapping.
 */
using Gardalor;
using Gardalor.ClientServer;
using System.ServiceModel;

public interface IUserSessionService : IService
{
    ICrossCameraTrackingService OpenUserSession(AuthInfo authInfo);
    IArchiveMetadataStore GetUserSettings();
    IGroupMapping GetArchiveSettings();
}
