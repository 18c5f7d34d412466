public interface IItemCounter
{
    int Priority { get; }
}
