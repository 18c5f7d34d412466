/// <summary>
/// Receives a status info object to handle.
/// </summary>
public interface IStatusHandler
{
    void HandleStatus(StatusInfo status);
}
