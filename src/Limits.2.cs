/// <summary>
/// Retry cap; being const, its value is compiled into each assembly that references it.
/// </summary>
public static class Limits
{
    public const int MaxRetryCount = 12;
}
