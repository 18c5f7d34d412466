/// <summary>
/// Contract with two boolean checks, each taking an integer event id and a parameter string.
/// </summary>
public interface IAccessChecker
{
    bool CanAccess(int eventId, string parameters);

    bool CanModify(int eventId, string parameters);
}
