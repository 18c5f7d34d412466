public interface ICapacityConfigurable
{
    void SetCapacity(int capacity);
}
