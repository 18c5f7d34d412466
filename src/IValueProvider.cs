/// <summary>
/// Exposes one read-only int through Value.
/// </summary>
public interface IValueProvider
{
    int Value { get; }
}
