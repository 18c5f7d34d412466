/// <summary>
/// Names the request contexts show (StreamRequestContext and SessionContext give DefaultName2 as
/// their display name); a context that has no name of its own shows none.
/// </summary>
internal static class DisplayNames
{
    public static readonly string DefaultName2 = string.Empty;
}
