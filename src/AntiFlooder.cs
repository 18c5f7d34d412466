/// <summary>
/// Contract for saving string values and checking whether one is present.
/// </summary>
public interface AntiFlooder
{
    void SaveValue(string value);

    bool HasValue(string value);
}
