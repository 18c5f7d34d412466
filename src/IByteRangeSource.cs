/// <summary>
/// Supplies an IByteRange through a single parameterless method.
/// </summary>
public interface IByteRangeSource
{
    IByteRange GetByteRange();
}
