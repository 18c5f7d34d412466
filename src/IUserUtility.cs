/// <summary>
/// Helpers bound to one directory user (IServerFacade.GetUserUtility); nothing calls one yet.
/// </summary>
public interface IUserUtility
{
}
