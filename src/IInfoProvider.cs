/// <summary>
/// Returns an ISizeInfo through its single method, GetInfo.
/// </summary>
public interface IInfoProvider
{
    ISizeInfo GetInfo();
}
