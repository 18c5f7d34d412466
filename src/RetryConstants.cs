public static class RetryConstants {
    /// <summary>
    /// A public const, so callers hold a compiled-in copy of 9 and must be rebuilt after a change.
    /// </summary>
    public const System.Int32 MaxRetryCount = 9;
}
