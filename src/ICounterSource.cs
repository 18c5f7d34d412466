/// <summary>
/// Reports a current count and a maximum count as integers.
/// </summary>
public interface ICounterSource
{
    int GetCurrentCount();

    int GetMaxCount();
}
