/// <summary>
/// Flags of the running build (the other version's FeatureFlags.IsDebugBuild).
/// </summary>
internal static class RuntimeFlags
{
#if DEBUG
    public static readonly bool IsDebugMode = true;
#else
    public static readonly bool IsDebugMode = false;
#endif
}
