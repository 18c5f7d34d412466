/// <summary>
/// Service that authenticates from auth info and hands out user and license services.
/// </summary>
public interface IUserSessionService : Gardalor.IService {
	IFrameSearchService Authenticate(Gardalor.AuthInfo authInfo);

	IRecordSink GetUserService();

	IChannelGroupInfo GetLicenseService();
}
