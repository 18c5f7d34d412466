/// <summary>
/// Start is the only lifecycle call declared. Stopping and releasing resources go through Dispose,
/// which comes from IDisposable.
/// </summary>
public interface IServiceRunner : Gardalor.IService, System.IDisposable
{
    void Start();
    
}
