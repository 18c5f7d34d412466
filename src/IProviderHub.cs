/*
 * Service that creates a cross-camera tracking session from auth info, and returns a sync target
 * and a server channel map.
 */
using Gardalor;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IProviderHub :
    IService
{
    ICrossCameraTrackingService CreateSession(AuthInfo authInfo);

    IArchiveSyncTarget GetRequestFactory();

    IServerChannelMap GetProviderSet();
}
#pragma warning restore 1591
