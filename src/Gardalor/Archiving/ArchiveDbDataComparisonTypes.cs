namespace Gardalor.Archiving
{
    /// <summary>
    /// How an archive query compares an event field with the given values (RawQueryOptions).
    /// </summary>
    public enum ArchiveDbDataComparisonTypes
    {
        Equal,
        NotEqual,
        Like,
        Bigger,
        BiggerOrEqual,
        Smaller,
        SmallerOrEqual
    }
}
