public static class DefaultLimits
{
    /// <summary>
    /// A const is copied into every assembly that reads it at compile time. Changing 12 here only
    /// takes effect in callers after they are rebuilt.
    /// </summary>
    public const int DefaultValue = 12;
}
