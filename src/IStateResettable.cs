using Gardalor;

public interface IStateResettable : IService
{
    void ResetState();
}
