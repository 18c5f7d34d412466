/// <summary>
/// Describes one server connection: its ids, server URL, profile, security flag, user, token and
/// AuthInfo.
/// </summary>
public interface IServerConnectionInfo
{
    System.Guid Id { get; }
    string ServerUrl { get; }
    System.Guid ProfileId { get; }
    bool IsSecure { get; }
    System.Guid UserId { get; }
    string UserName { get; }
    System.Guid TokenId { get; }
    Gardalor.AuthInfo Auth { get; }
}
