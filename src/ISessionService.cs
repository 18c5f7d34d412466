/// <summary>
/// Service that logs in with AuthInfo and an address, and renews archive frame sessions.
/// </summary>
public interface ISessionService : Gardalor.IService
{
    IArchiveFramesService RenewSession(IEntityRepository repository, IArchiveFramesService framesService);
    ILoginResult Login(Gardalor.AuthInfo authInfo, string address);
}
