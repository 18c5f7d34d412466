/// <summary>
/// The server's log service as the facade hands it out (IServerFacade.GetLogService); nothing
/// calls one yet.
/// </summary>
public interface ILogService
{
}
