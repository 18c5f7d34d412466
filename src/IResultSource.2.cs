using Gardalor.Archiving;

/// <summary>
/// Supplies a search result set.
/// </summary>
public interface IResultSource
{
    SearchResultSet GetResultSet();
}
