/// <summary>
/// Pairs two booleans, ready and completed, and both default to false.
/// </summary>
internal struct StatusFlags
{
    public bool IsReady;

    public bool IsCompleted;
}
