/*
 * Declares async lookups of video analytics server URLs by channel or camera id, plus a server
 * access check.
 */
using System;
using System.Threading.Tasks;

using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;

public interface IFeatureMarker : IService
{
	Task<ServerUrls> GetVideoAnalyticsServerUrlsAsync( SecChannel secChannel, AuthInfo authInfo );
	Task<ServerUrls> GetServerUrlsById( Guid cameraId );
	Task<bool> CheckServerAccessAsync( CameraAnalyticsConfig command, AuthInfo authInfo );
}
