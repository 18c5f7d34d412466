public static class ProtocolLimits
{
    /// <summary>
    /// A const value is copied into every assembly that reads it at compile time, so changing it
    /// here has no effect on those assemblies until they are rebuilt.
    /// </summary>
    public const int MaxLength = 12;
}
