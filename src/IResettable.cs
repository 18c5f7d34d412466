public interface IResettable : Gardalor.IService
{
    void ResetState();
    
}
