/// <summary>
/// Applies a single int value and returns no result.
/// </summary>
public interface SystemSettings
{
    void Apply(int value);
}
