public interface IPositionSetter
{
    void SetLimit(int limit);
}
