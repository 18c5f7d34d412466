/// <summary>
/// A reader that hands out the items stored in a log file one by one (RecordReader). No caller
/// reads through this interface, so it names no members.
/// </summary>
public interface IItemProvider
{
}
