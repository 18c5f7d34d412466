/// <summary>
/// Holds DefaultLimit, a shared constant of 9.
/// </summary>
public static class Limits
{
    public const int DefaultLimit = 9;
}
