/*
 * Struct of three public boolean flags, all false by default.
 */
#pragma warning disable 1591
#pragma warning disable 1591
public struct ServerFlags
{
    public bool IsEnabledA;
    public bool IsEnabledB;
    public bool IsEnabledC;
}
#pragma warning restore 1591
