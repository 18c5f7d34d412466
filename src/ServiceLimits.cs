/// <summary>
/// Holds the concurrent job limit of 9; as a const, this value is copied into each caller when it
/// is built.
/// </summary>
public static class ServiceLimits
{
    public const int MaxConcurrentJobs = 9;
}
