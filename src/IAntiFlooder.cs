/// <summary>
/// Registers attempts per address string and reports whether that address is blocked.
/// </summary>
public interface IAntiFlooder
{
    void RegisterAttempt(string address);

    bool IsBlocked(string address);
}
