/// <summary>
/// Reports a current count and a maximum count, both as int.
/// </summary>
public interface ICapacityInfo
{
    int GetCurrentCount();
    int GetMaxCount();
}
