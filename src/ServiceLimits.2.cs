/// <summary>
/// Static holder of MaxPendingRequests; because it is a const, the value is copied into callers at
/// compile time.
/// </summary>
public static class ServiceLimits
{
    public const int MaxPendingRequests = 12;
}
