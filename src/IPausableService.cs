public interface IPausableService : Gardalor.IService
{
    void Pause();
    void Resume();
    
}
